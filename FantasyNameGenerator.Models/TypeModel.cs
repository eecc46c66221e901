using FantasyNameGenerator.Core;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Drawing;

namespace FantasyNameGenerator.Models
{
    public class TypeModel : MvxViewModel
    {
        public TypeEntity TypeEntity { get; set; }

        public string Icon { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Both lists are rebuilt on every read of these properties.
        /// </summary>
        public bool IsNewVisible => Helper.NewTypes.Contains(TypeEntity.Type);
        /// <summary>
        /// Country icons are left untinted by returning Transparent; every other icon is tinted
        /// white.
        /// </summary>
        public Color TintColor => Helper.CountryTypes.Contains(TypeEntity.Type) ? Color.Transparent : Color.White;

        private readonly IMvxMessenger _messenger;

        public TypeModel(TypeEntity typeEntity, IMvxMessenger messenger)
        {
            TypeEntity = typeEntity;

            Icon = typeEntity.Icon;
            Name = typeEntity.Name;
            _messenger = messenger;
        }

        private IMvxCommand _updateStarredCommand;

        /// <summary>
        /// Created lazily once and reused on later calls.
        /// </summary>
        public IMvxCommand UpdateStarredCommand => _updateStarredCommand ??
            (_updateStarredCommand = new MvxCommand(() => 
                {
                    // Changes the shared entity directly, and StarIcon must be refreshed by hand
                    // because it is computed. The message carries the same entity so listeners can
                    // save it.
                    TypeEntity.IsStarred = !TypeEntity.IsStarred;
                    RaisePropertyChanged(() => StarIcon);
                    _messenger.Publish(new UpdateTypeMessage(this, TypeEntity));
                }));

        public string StarIcon => TypeEntity.IsStarred ? "ic_star" : "ic_star_o";
    }
}
