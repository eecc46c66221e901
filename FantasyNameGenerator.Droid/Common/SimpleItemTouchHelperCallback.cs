using AndroidX.RecyclerView.Widget;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// Lets the favourites be reordered by dragging their handle; a long press or a swipe does
    /// nothing.
    /// </summary>
    public class SimpleItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        private readonly IItemTouchHelperAdapter _adapter;

        public SimpleItemTouchHelperCallback(IItemTouchHelperAdapter adapter)
        {
            _adapter = adapter;
        }

        /// <summary>
        /// Dragging therefore has to be started from code, such as ItemTouchHelper.StartDrag from
        /// the handle.
        /// </summary>
        public override bool IsLongPressDragEnabled => false;

        public override bool IsItemViewSwipeEnabled => false;

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Only up and down drags; the swipe flags are 0, so a swipe never reaches OnSwiped.
            return MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, 0);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // BindingAdapterPosition can be NoPosition (-1) while the layout changes; the adapter
            // gets it as it is.
            return _adapter.OnItemMove(viewHolder.BindingAdapterPosition, target.BindingAdapterPosition);
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            _adapter.OnItemDismiss(viewHolder.BindingAdapterPosition);
        }
    }
}
