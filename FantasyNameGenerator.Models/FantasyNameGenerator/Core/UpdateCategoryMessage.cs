using FantasyNameGenerator.Models.Enums;
using MvvmCross.Plugin.Messenger;

namespace FantasyNameGenerator.Core
{
    /// <summary>
    /// Published when the favourites screen shows another category's list.
    /// </summary>
    public class UpdateCategoryMessage : MvxMessage
    {
        public Category Category { get; set; }

        public UpdateCategoryMessage(object sender, Category category) : base(sender)
        {
            Category = category;
        }
    }
}
