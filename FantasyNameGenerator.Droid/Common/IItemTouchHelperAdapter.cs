/*
 * Contract for an adapter that applies drag moves and dismissals by position.
 */
namespace FantasyNameGenerator.Droid.Common
{
    public interface IItemTouchHelperAdapter
    {
        bool OnItemMove(int fromPosition, int toPosition);
        void OnItemDismiss(int position);
    }
}
