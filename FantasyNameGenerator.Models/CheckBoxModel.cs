namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// One selectable option; EnumValue holds an enum's integer value so one class can serve any
    /// enum.
    /// </summary>
    public class CheckBoxModel
    {
        public string Name { get; set; }
        public int EnumValue { get; set; }
        public bool IsChecked { get; set; }

        public CheckBoxModel(string name, int enumValue, bool isChecked = false)
        {
            Name = name;
            EnumValue = enumValue;
            IsChecked = isChecked;
        }
    }
}
