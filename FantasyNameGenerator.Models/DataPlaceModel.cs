using System.Collections.Generic;

namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// A single flat list of values, for data that has no gender split.
    /// </summary>
    public class DataPlaceModel
    {
        public List<string> Values { get; set; }
    }
}
