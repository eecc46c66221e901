using System;
using SQLite;

namespace FantasyNameGenerator.Models
{
    [Table("Tags")]
    public class TagEntity
    {
        [PrimaryKey, AutoIncrement]
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsCustomTag { get; set; }

        public TagEntity(string name, bool isCustomTag = false)
        {
            Name = name;
            IsCustomTag = isCustomTag;
        }

        public TagEntity() { }

        /// <summary>
        /// Returns Name so controls that show an object's text display the tag name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
