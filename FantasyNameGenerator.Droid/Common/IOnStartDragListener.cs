/*
 * Callback that starts a drag for one row's view holder.
 */
using AndroidX.RecyclerView.Widget;

namespace FantasyNameGenerator.Droid.Common
{
    public interface IOnStartDragListener
    {
        void OnStartDrag(RecyclerView.ViewHolder viewHolder);
    }
}
