using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// Each list is stored as a JSON text column because SQLite-net cannot map a List&lt;string&gt;
    /// column.
    /// </summary>
    [Table("Data")]
    public class DataEntity
    {
        [PrimaryKey, AutoIncrement]
        public Guid Id { get; set; }

        /// <summary>
        /// Enums are stored by their integer value, so reordering members changes what stored rows
        /// mean.
        /// </summary>
        public Enums.Category Category { get; set; }

        public Enums.Type Type { get; set; }

        public string SerializedMaleFirstValues { get; set; }

        public string SerializedMaleSecondValues { get; set; }

        public string SerializedFemaleFirstValues { get; set; }

        public string SerializedFemaleSecondValues { get; set; }

        public string SerializedValues { get; set; }

        /// <summary>
        /// Each read deserializes again and returns a new list, so changes to it are not saved; a
        /// null column gives null.
        /// </summary>
        [Ignore]
        public List<string> MaleFirstValues => SerializedMaleFirstValues == null ? null : JsonConvert.DeserializeObject<List<string>>(SerializedMaleFirstValues);

        [Ignore]
        public List<string> MaleSecondValues => SerializedMaleSecondValues == null ? null : JsonConvert.DeserializeObject<List<string>>(SerializedMaleSecondValues);

        [Ignore]
        public List<string> FemaleFirstValues => SerializedFemaleFirstValues == null ? null : JsonConvert.DeserializeObject<List<string>>(SerializedFemaleFirstValues);

        [Ignore]
        public List<string> FemaleSecondValues => SerializedFemaleSecondValues == null ? null : JsonConvert.DeserializeObject<List<string>>(SerializedFemaleSecondValues);

        [Ignore]
        public List<string> Values => SerializedValues == null ? null : JsonConvert.DeserializeObject<List<string>>(SerializedValues);

        /// <summary>
        /// Sets only the four gendered columns; SerializedValues stays null.
        /// </summary>
        public DataEntity(List<string> maleFirstValues, List<string> femaleFirstValues, List<string> maleSecondValues, 
                          List<string> femaleSecondValues, Enums.Category category, Enums.Type type)
        {
            SerializedMaleFirstValues = JsonConvert.SerializeObject(maleFirstValues);
            SerializedMaleSecondValues = JsonConvert.SerializeObject(maleSecondValues);
            SerializedFemaleFirstValues = JsonConvert.SerializeObject(femaleFirstValues);
            SerializedFemaleSecondValues = JsonConvert.SerializeObject(femaleSecondValues);
            Category = category;
            Type = type;
        }

        /// <summary>
        /// Sets only SerializedValues; the gendered columns stay null.
        /// </summary>
        public DataEntity(List<string> values, Enums.Category category, Enums.Type type)
        {
            SerializedValues = JsonConvert.SerializeObject(values);
            Category = category;
            Type = type;
        }

        /// <summary>
        /// Parameterless constructor used by SQLite-net when it builds rows.
        /// </summary>
        public DataEntity() { }
    }
}
