namespace FantasyNameGenerator.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Matched by position: PolishChars[i] becomes PlainChars[i], so both strings must keep
        /// equal length and order.
        /// </summary>
        private const string PolishChars = "ąćęłńóśźżĄĆĘŁŃÓŚŹŻ";
        private const string PlainChars = "acelnoszzACELNOSZZ";

        /// <summary>
        /// Replaces each Polish diacritic letter with its plain letter; case stays.
        /// </summary>
        public static string RemovePolishChars(this string text)
        {
            // A null text throws here; an empty one gives an empty string.
            var chars = text.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                var index = PolishChars.IndexOf(chars[i]);
                if (index >= 0)
                {
                    chars[i] = PlainChars[index];
                }
            }
            return new string(chars);
        }
    }
}
