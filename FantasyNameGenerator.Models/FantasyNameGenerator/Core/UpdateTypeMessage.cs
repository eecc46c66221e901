using FantasyNameGenerator.Models;
using MvvmCross.Plugin.Messenger;

namespace FantasyNameGenerator.Core
{
    /// <summary>
    /// Published when a type's star is toggled, carrying the same TypeEntity instance that was
    /// changed.
    /// </summary>
    public class UpdateTypeMessage : MvxMessage
    {
        public TypeEntity Type { get; set; }

        public UpdateTypeMessage(object sender, TypeEntity type) : base(sender)
        {
            Type = type;
        }
    }
}
