using FantasyNameGenerator.Models;
using MvvmCross.Plugin.Messenger;

namespace FantasyNameGenerator.Core
{
    /// <summary>
    /// Published when a stored favourite is changed, carrying the updated entity.
    /// </summary>
    public class UpdateFavoriteMessage : MvxMessage
    {
        public FavoriteEntity Favorite { get; set; }

        public UpdateFavoriteMessage(object sender, FavoriteEntity favorite) : base(sender)
        {
            Favorite = favorite;
        }
    }
}
