namespace FantasyNameGenerator.Models
{
    public class SettingsModel
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public Enums.Setting Setting { get; set; }

        public bool IsArrowVisible { get; set; }

        public bool IsTextIcon { get; set; }

        /// <summary>
        /// Arrow and text-icon flags are off unless passed in.
        /// </summary>
        public SettingsModel(string title, string icon, Enums.Setting setting, bool isArrowVisible = false, bool isTextIcon = false)
        {
            Title = title;
            Icon = icon;
            Setting = setting;
            IsArrowVisible = isArrowVisible;
            IsTextIcon = isTextIcon;
        }
    }
}
