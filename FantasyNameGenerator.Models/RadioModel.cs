using MvvmCross.ViewModels;

namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// Derives from MvxViewModel so changes to IsSelected notify bindings.
    /// </summary>
    public class RadioModel : MvxViewModel
    {
        public string Name { get; set; }
        public int Value { get; set; }

        public RadioModel(string name, int value, bool isSelected = false)
        {
            Name = name;
            Value = value;
            // Goes through the property setter, so setting it in the constructor also runs
            // SetProperty.
            IsSelected = isSelected;
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
