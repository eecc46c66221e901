using System;
using FantasyNameGenerator.Models.Enums;
using MvvmCross.Plugin.Messenger;

namespace FantasyNameGenerator.Core
{
    /// <summary>
    /// Published when a favourite is deleted, carrying its id and the category it was stored under.
    /// </summary>
    public class DeleteFavoriteMessage : MvxMessage
    {
        public Guid Id { get; set; }

        public Category Category { get; set; }

        public DeleteFavoriteMessage(object sender, Guid id, Category category) : base(sender)
        {
            Id = id;
            Category = category;
        }
    }
}
