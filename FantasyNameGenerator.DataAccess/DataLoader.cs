/*
 * Reads JSON text embedded as manifest resources in this assembly. GetData returns the raw name
 * data for one category and type, GetTypes deserializes the type list, and GetTags turns a list of
 * strings into tag entities. Every method catches any exception and returns an empty string or an
 * empty list, so callers cannot tell a missing resource from an empty one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Newtonsoft.Json;

namespace FantasyNameGenerator.DataAccess
{
    public class DataLoader
    {
        public static string GetData(Category category, TypeEntity type)
        {
            try
            {
                var data = string.Empty;
                var assembly = typeof(DataLoader).GetTypeInfo().Assembly;
                // A non-empty Filename overrides Name as the resource stem.
                var filename = !string.IsNullOrEmpty(type.Filename) ? type.Filename : type.Name;

                // The resource name is namespace, "Json", category folder, stem and ".json". For
                // example, category Place with Name "X" and no Filename gives
                // "FantasyNameGenerator.DataAccess.Json.Place_names.X.json". If no resource has
                // that name, the stream is null and the StreamReader constructor throws, which the
                // catch turns into an empty string.
                using (var reader = new StreamReader(assembly.GetManifestResourceStream($"{typeof(DataLoader).Namespace}.Json.{GetCategoryFilename(category)}.{filename}.json")))
                {
                    data = reader.ReadToEnd();
                }

                return data;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static List<TypeEntity> GetTypes()
        {
            try
            {
                var json = string.Empty;

                using (var reader = new StreamReader(typeof(DataLoader).GetTypeInfo().Assembly.GetManifestResourceStream($"{typeof(DataLoader).Namespace}.Json.Types.json")))
                {
                    json = reader.ReadToEnd();
                }

                return JsonConvert.DeserializeObject<List<TypeEntity>>(json);
            }
            catch
            {
                return new List<TypeEntity>();
            }
        }

        public static List<TagEntity> GetTags()
        {
            try
            {
                var json = string.Empty;

                using (var reader = new StreamReader(typeof(DataLoader).GetTypeInfo().Assembly.GetManifestResourceStream($"{typeof(DataLoader).Namespace}.Json.Tags.json")))
                {
                    json = reader.ReadToEnd();
                }

                // Tags.json must be a JSON array of strings, and each string becomes a TagEntity.
                // A JSON null deserializes to null and makes Select throw, which the catch turns
                // into an empty list.
                return JsonConvert.DeserializeObject<List<string>>(json).Select(x => new TagEntity(x, false)).ToList();
            }
            catch
            {
                return new List<TagEntity>();
            }
        }

        /// <summary>
        /// Maps a category to its resource folder name. Any other value, such as Random, gives an
        /// empty segment in the name built by GetData.
        /// </summary>
        private static string GetCategoryFilename(Category category)
        {
            switch (category)
            {
                case Category.Ancient:
                    return "Ancient_names";
                case Category.Fantasy: 
                    return "Fantasy_names";
                case Category.Other:
                    return "Other_names";
                case Category.Place:
                    return "Place_names";
                case Category.Real:
                    return "Real_names";
                case Category.Items:
                    return "Items";
                default:
                    return string.Empty;
            }
        }
    }
}
