using FantasyNameGenerator.Models;
using MvvmCross.Plugin.Messenger;

namespace FantasyNameGenerator.Core
{
    /// <summary>
    /// Published when a favourite is saved, carrying the stored entity.
    /// </summary>
    public class AddFavoriteMessage : MvxMessage
    {
        public FavoriteEntity Favorite { get; set; }

        public AddFavoriteMessage(object sender, FavoriteEntity favorite) : base(sender)
        {
            Favorite = favorite;
        }
    }
}
