using System;

namespace FantasyNameGenerator.Models
{
    /// <summary>
    /// Copies a favorite through the full constructor and adds a visibility flag that starts true.
    /// </summary>
    public class FavoriteModel : FavoriteEntity
    {
        public bool IsVisible { get; set; }

        public FavoriteModel(FavoriteEntity favorite) : base(favorite.Id, favorite.Name, favorite.Category, 
                                                             favorite.Type, favorite.SerializedTags, favorite.Description)
        {
            IsVisible = true;
        }
    }
}
