using System.Collections.Generic;

namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// In-memory shape of a name list, split by gender and by first or second part of a name.
    /// </summary>
    public class DataNameModel
    {
        public List<string> MaleFirstValues { get; set; }
        public List<string> FemaleFirstValues { get; set; }
        public List<string> MaleSecondValues { get; set; }
        public List<string> FemaleSecondValues { get; set; }
    }
}
