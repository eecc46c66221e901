using System;

namespace FantasyNameGenerator.Core
{
    /// <summary>
    /// Navigation parameter that carries an enum value as its integer.
    /// </summary>
    public class EnumParameter
    {
        public int Value { get; set; }

        public EnumParameter(Enum value)
        {
            Value = Convert.ToInt32(value);
        }
    }
}
