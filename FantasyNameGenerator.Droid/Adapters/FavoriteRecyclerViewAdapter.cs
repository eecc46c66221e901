/*
 * Shows the view model's favourites as RecyclerView rows and turns row gestures into view model
 * calls. OnCreateViewHolder inflates a row whose ItemViewHolder binds its child views and saves
 * its layout params. OnBindViewHolder fills that holder from the favourite at the position and
 * attaches new copy, edit, delete, drag and expand listeners. Deleting and dragging change
 * viewModel.Favorites in place and then notify the adapter, so the rows follow the list. All
 * delete listeners share one static busy flag.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Common;
using FantasyNameGenerator.Droid.Views;
using FantasyNameGenerator.Models;
using Google.Android.Material.Snackbar;
using JoanZapata.XamarinIconify.Widget;

namespace FantasyNameGenerator.Droid.Adapters;

public class FavoriteRecyclerViewAdapter : RecyclerView.Adapter, IItemTouchHelperAdapter
{
    public readonly FavoritesAndroidViewModel viewModel;
    public readonly ViewPagerItemFragment fragment;
    private readonly IOnStartDragListener _dragStartListener;

    public FavoriteRecyclerViewAdapter(IOnStartDragListener dragStartListener, ViewPagerItemFragment fragment)
    {
        _dragStartListener = dragStartListener;
        this.fragment = fragment;
        viewModel = fragment.ViewModel;
        // Stable ids let RecyclerView keep views across data changes; GetItemId gives each
        // favourite's id.
        HasStableIds = true;
    }

    /// <summary>
    /// BitConverter.ToInt64 reads the first eight bytes of the favourite's Id byte array as a long.
    /// </summary>
    public override long GetItemId(int position) => BitConverter.ToInt64(viewModel.Favorites[position].Id.ToByteArray(), 0);

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        // Passing the parent with attachToRoot false gives the row its declared layout params
        // without adding it, since RecyclerView attaches rows itself.
        var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.favorite_recycler_view_item, parent, false)!;

        return new ItemViewHolder(itemView);
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        var itemHolder = (ItemViewHolder)holder;
        // Listeners below are created on every bind because a holder is reused for other positions
        // and each listener must capture the item it now shows.
        var item = viewModel.Favorites.ElementAt(position);

        itemHolder.nameTextView.Text = item.Name;

        // A null or empty description hides its section, and a row without tags hides the tags
        // section, so a reused row never shows an earlier item's text.
        if (!string.IsNullOrEmpty(item.Description))
        {
            itemHolder.descriptionTextView.Text = item.Description;
            itemHolder.descriptionLayout.Visibility = ViewStates.Visible;
        }
        else
        {
            itemHolder.descriptionLayout.Visibility = ViewStates.Gone;
        }

        if (item.Tags.Any())
        {
            itemHolder.tagsTextView.Text = String.Join(", ", item.Tags);
            itemHolder.tagsLayout.Visibility = ViewStates.Visible;
        }
        else
        {
            itemHolder.tagsLayout.Visibility = ViewStates.Gone;
        }

        itemHolder.dragImageView.SetOnTouchListener(new DragItem(itemHolder, _dragStartListener));
        itemHolder.copyImageView.SetOnClickListener(new CopyItem(item, this));
        itemHolder.editImageView.SetOnClickListener(new EditItem(item, this));
        itemHolder.deleteImageView.SetOnClickListener(new DeleteItem(item, this));
        itemHolder.itemView.SetOnClickListener(new ClickItem(itemHolder.arrowIconTextView, itemHolder.optionsLayout));

        // Hidden favourites stay in the list but collapse to a 0 by 0 row that takes no space.
        // Visible ones get back the params saved when the holder was created, because a reused
        // holder may still carry the 0 by 0 params.
        if (item.IsVisible)
        {
            itemHolder.itemView.Visibility = ViewStates.Visible;
            itemHolder.itemView.LayoutParameters = itemHolder.LayoutParameters;
        }
        else
        {
            itemHolder.itemView.Visibility = ViewStates.Gone;
            itemHolder.itemView.LayoutParameters = new RecyclerView.LayoutParams(0, 0);
        }
    }

    public void OnItemDismiss(int position)
    {
    }

    public bool OnItemMove(int fromPosition, int toPosition)
    {
        // The collection is reordered before the adapter is told, so the move animation and
        // ItemCount agree. The view model then updates the stored positions, and true reports the
        // move as applied.
        viewModel.Favorites.Move(fromPosition, toPosition);
        NotifyItemMoved(fromPosition, toPosition);

        viewModel.UpdateFavoritePosition();

        return true;
    }

    public override int ItemCount => viewModel.Favorites.Count;

    private class ItemViewHolder : RecyclerView.ViewHolder
    {
        public View itemView;

        [BindView(Resource.Id.DragImageView)]
        public ImageView dragImageView;

        [BindView(Resource.Id.CopyImageView)]
        public ImageView copyImageView;

        [BindView(Resource.Id.EditImageView)]
        public ImageView editImageView;

        [BindView(Resource.Id.DeleteImageView)]
        public ImageView deleteImageView;

        [BindView(Resource.Id.NameTextView)]
        public TextView nameTextView;

        [BindView(Resource.Id.TagsTextView)]
        public TextView tagsTextView;

        [BindView(Resource.Id.DescriptionTextView)]
        public TextView descriptionTextView;

        [BindView(Resource.Id.ArrowTextView)]
        public IconTextView arrowIconTextView;

        [BindView(Resource.Id.OptionsLayout)]
        public LinearLayout optionsLayout;

        [BindView(Resource.Id.TagsLayout)]
        public LinearLayout tagsLayout;

        [BindView(Resource.Id.DescriptionLayout)]
        public LinearLayout descriptionLayout;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public ItemViewHolder(View itemView) : base(itemView)
        {
            // Binding comes first because the lines below touch bound fields. Every row starts
            // with the down arrow and with its options, tags and description hidden.
            Cheeseknife.Bind(this, itemView);
            this.itemView = itemView;
            arrowIconTextView.Text = "{fa_angle_down}";
            optionsLayout.Visibility = ViewStates.Gone;
            tagsLayout.Visibility = ViewStates.Gone;
            descriptionLayout.Visibility = ViewStates.Gone;

            LayoutParameters = itemView.LayoutParameters;
        }
    }

    private class DeleteItem(FavoriteModel item, FavoriteRecyclerViewAdapter adapter) : Java.Lang.Object, View.IOnClickListener
    {
        private readonly FavoriteRecyclerViewAdapter _adapter = adapter;
        private readonly FavoriteModel _item = item;
        /// <summary>
        /// This is the index the item had before removal, which the undo uses to put it back in
        /// place. For example, deleting the third row stores 2, and undo inserts at 2.
        /// </summary>
        private int deletedItemPosition;
        /// <summary>
        /// The flag is static, so one flag covers every delete and undo in all rows. While one of
        /// them runs, further taps return at once.
        /// </summary>
        private static bool isBusy;

        public async void OnClick(View v)
        {
            if (isBusy) return;
            isBusy = true;

            // The index is read before Remove, because IndexOf can no longer find the item
            // afterwards.
            deletedItemPosition = _adapter.viewModel.Favorites.IndexOf(_item);

            _adapter.viewModel.Favorites.Remove(_item);
            _adapter.NotifyItemRemoved(deletedItemPosition);

            await NotifyDeleteOrUndo();

            // The snackbar appears only after the refresh above and a 500 ms pause.
            await Task.Delay(500);

            // The snackbar stays until it is dismissed or Undo is pressed. The busy flag is
            // cleared once it is shown, not when the undo runs.
            _adapter.viewModel.popupService.ShowSnackBar(MainActivity.Instance.coordinatorLayout, $"Item deleted: '{_item.Name}'", Snackbar.LengthIndefinite, "Undo", async () =>
            {
                if (isBusy) return;
                isBusy = true;

                // Undo reinserts at the saved index, rebinds every row, repeats the position, tag
                // and chip refresh and then calls the view model's Filter.
                _adapter.viewModel.Favorites.Insert(deletedItemPosition, _item);
                _adapter.NotifyItemInserted(deletedItemPosition);
                _adapter.NotifyDataSetChanged();

                await NotifyDeleteOrUndo();

                await _adapter.viewModel.Filter();

                await Task.Delay(500);

                isBusy = false;
            });

            isBusy = false;
        }

        /// <summary>
        /// Used by both delete and undo. It saves positions, rebuilds the tag set and then
        /// refreshes the fragment's filter chips.
        /// </summary>
        private async Task NotifyDeleteOrUndo()
        {
            await _adapter.viewModel.UpdateFavoritePosition();
            _adapter.viewModel.SetAllTags();
            await _adapter.fragment.UpdateFilterChips();
        }
    }

    private class DragItem(FavoriteRecyclerViewAdapter.ItemViewHolder itemViewHolder, IOnStartDragListener dragStartListener) : Java.Lang.Object, View.IOnTouchListener
    {
        private readonly ItemViewHolder _itemViewHolder = itemViewHolder;
        private readonly IOnStartDragListener _dragStartListener = dragStartListener;

        public bool OnTouch(View v, MotionEvent e)
        {
            // ActionMasked strips the pointer index bits. Returning false leaves the touch
            // unconsumed, so other handlers still receive it.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _dragStartListener.OnStartDrag(_itemViewHolder);
                    return false;
            }

            return false;
        }
    }

    private class EditItem(FavoriteModel model, FavoriteRecyclerViewAdapter adapter) : Java.Lang.Object, View.IOnClickListener
    {
        private readonly FavoriteRecyclerViewAdapter _adapter = adapter;
        private readonly FavoriteModel _model = model;

        public void OnClick(View v) => _adapter.viewModel.ShowEditItemCommand.Execute(_model);
    }

    private class CopyItem(FavoriteModel model, FavoriteRecyclerViewAdapter adapter) : Java.Lang.Object, View.IOnClickListener
    {
        private readonly FavoriteRecyclerViewAdapter _adapter = adapter;
        private readonly FavoriteModel _model = model;

        public void OnClick(View v) => _adapter.viewModel.CopyName(_model.Name);
    }

    private class ClickItem(IconTextView iconTextView, LinearLayout optionsLayout) : Java.Lang.Object, View.IOnClickListener
    {
        private readonly IconTextView _iconTextView = iconTextView;
        private readonly LinearLayout _optionsLayout = optionsLayout;

        public void OnClick(View v)
        {
            // The icon is set from the visibility just assigned, so the arrow points up when the
            // bar is open and down when it is closed.
            _optionsLayout.Visibility = _optionsLayout.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
            _iconTextView.Text = _optionsLayout.Visibility == ViewStates.Visible ? "{fa_angle_up}" : "{fa_angle_down}";
        }
    }

}
