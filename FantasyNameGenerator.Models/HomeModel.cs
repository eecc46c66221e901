namespace FantasyNameGenerator.Models
{
    public class HomeModel
    {
        public string Title { get; set; }

        public string Image { get; set; }

        public Enums.Category Category { get; set; }

        public HomeModel(string title, string image, Enums.Category category)
        {
            Title = title;
            Image = image;
            Category = category;
        }
    }
}
