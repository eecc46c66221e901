using System;
using SQLite;

namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// One row per name type shown in a category list; IsStarred is changed by TypeModel.
    /// </summary>
    [Table("Types")]    
    public class TypeEntity
    {
        [PrimaryKey, AutoIncrement]
        public Guid Id { get; set; }

        public string Icon { get; set; }

        public string Name { get; set; }

        public string Filename { get; set; }

        public Enums.Type Type { get; set; }

        public Enums.Category Category { get; set; }

        public bool IsStarred { get; set; }
    }
}
