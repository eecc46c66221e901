namespace FantasyNameGenerator.Models
{
    public class ThemeModel
    {
        public Enums.Theme Theme { get; set; }
        public string Title { get; set; }
        public string Background { get; set; }
        public string ProductID { get; set; }
        public bool IsAvailable { get; set; }

        /// <summary>
        /// IsAvailable is not set here and starts false until the caller sets it.
        /// </summary>
        public ThemeModel(Enums.Theme theme, string title, string background, string productID)
        {
            Theme = theme;
            Title = title;
            Background = background;
            ProductID = productID;
        }
    }
}
