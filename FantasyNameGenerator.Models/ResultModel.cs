using MvvmCross.ViewModels;
using System;

namespace FantasyNameGenerator.Models
{
    public class ResultModel : BaseResultModel
    {
        private string _heartIcon;
        public string Name { get; set; }
        /// <summary>
        /// Checks only for Male, so any other Gender value, including the default for a name-only
        /// result, gives the female icon.
        /// </summary>
        public string SexIcon => Gender.Equals(Enums.Gender.Male) ? "ic_male" : "ic_female";
        public Enums.Gender Gender { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsPlace { get; set; }

        public ResultModel(string name, Enums.Gender gender, bool isFavorite = false)
        {
            Name = name;
            Gender = gender;
            IsFavorite = isFavorite;
            RefreshIcon();
        }

        /// <summary>
        /// Gender is left at its default, Male, which is the first member of the enum.
        /// </summary>
        public ResultModel(string name, bool isFavorite = false)
        {
            Name = name;
            IsFavorite = isFavorite;
            RefreshIcon();
        }

        /// <summary>
        /// Call this after changing IsFavorite; IsFavorite is a plain property and does not update
        /// the heart by itself.
        /// </summary>
        public void RefreshIcon()
        {
            HeartIcon = IsFavorite ? "ic_heart" : "ic_heart_o";
        }

        public string HeartIcon
        {
            get => _heartIcon;
            set => SetProperty(ref _heartIcon, value);
        }
    }

    /// <summary>
    /// Ad slot in the result list; the new Guid gives each ad a distinct identity.
    /// </summary>
    public class ResultAdModel : BaseResultModel
    {
        public Guid Uuid { get; set; }

        public ResultAdModel()
        {
            Uuid = Guid.NewGuid();
        }
    }

    /// <summary>
    /// Common base so results and ads can share one collection.
    /// </summary>
    public class BaseResultModel : MvxViewModel { }
}
