using System;
using System.Collections.Generic;

namespace FantasyNameGenerator.Models
{
    public class Helper
    {
        /// <summary>
        /// A property with a body: each access builds a new list, so changes made by callers are
        /// not kept.
        /// </summary>
        public static List<Enums.Type> CountryTypes => new List<Enums.Type> { Enums.Type.Chinese, Enums.Type.EgyptianReal, Enums.Type.French, 
                                                                              Enums.Type.German, Enums.Type.GreekReal, Enums.Type.Hindi, 
                                                                              Enums.Type.Irish, Enums.Type.Italian, Enums.Type.JapanReal,
                                                                              Enums.Type.Polish, Enums.Type.African, Enums.Type.Spanish,
                                                                              Enums.Type.Turkish, Enums.Type.Arabic, Enums.Type.EnglishUk,
                                                                              Enums.Type.EnglishUs};

        /// <summary>
        /// Empty, so TypeModel.IsNewVisible is false for every type.
        /// </summary>
        public static List<Enums.Type> NewTypes => new List<Enums.Type> { };
    }
}
