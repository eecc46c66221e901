using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLite;

namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// Tags are kept as one JSON column inside the favorite rather than as related rows.
    /// </summary>
    [Table("Favorite")]
    public class FavoriteEntity
    {
        [PrimaryKey, AutoIncrement]
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Enums.Type Type { get; set; }

        public string Description { get; set; }

        public Enums.Category Category { get; set; }

        public string SerializedTags { get; set; }

        /// <summary>
        /// Deserializes on every read, so adding to this list does not persist; use AddTag or
        /// DeleteTag.
        /// </summary>
        [Ignore]
        public List<TagEntity> Tags => JsonConvert.DeserializeObject<List<TagEntity>>(SerializedTags);

        public FavoriteEntity(string name, Enums.Category category, Enums.Type type, List<TagEntity> tags)
        {
            Name = name;
            Type = type;
            Category = category;
            SerializedTags = JsonConvert.SerializeObject(tags);
        }

        /// <summary>
        /// Takes tags already serialized, so copying a favorite keeps its JSON and Id unchanged.
        /// </summary>
        public FavoriteEntity(Guid id, string name, Enums.Category category, Enums.Type type, string serializedTags, string description)
        {
            Id = id;
            Name = name;
            Type = type;
            Category = category;
            SerializedTags = serializedTags;
            Description = description;
        }

        public FavoriteEntity() { }

        /// <summary>
        /// Read, change and write back, because SerializedTags is the only stored form of the tags.
        /// </summary>
        public void AddTag(TagEntity tag)
        {
            var tags = JsonConvert.DeserializeObject<List<TagEntity>>(SerializedTags);
            tags.Add(tag);
            SerializedTags = JsonConvert.SerializeObject(tags);
        }

        /// <summary>
        /// Matches by Id only; an unknown id leaves SerializedTags untouched, and only the first
        /// match is removed.
        /// </summary>
        public void DeleteTag(Guid id)
        {
            var tags = JsonConvert.DeserializeObject<List<TagEntity>>(SerializedTags);
            var matchingTag = tags.FirstOrDefault(x => x.Id == id);
            if (matchingTag != null)
            {
                tags.Remove(matchingTag);
                SerializedTags = JsonConvert.SerializeObject(tags);
            }
        }
    }
}
