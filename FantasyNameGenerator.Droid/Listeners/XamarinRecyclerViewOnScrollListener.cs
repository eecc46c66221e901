/*
 * Drives endless scrolling for a RecyclerView laid out by a LinearLayoutManager. On each scroll it
 * checks whether the number of items below the first visible item has fallen within a threshold,
 * and if so it raises LoadMoreEvent. It then waits until the adapter's item count grows past the
 * last recorded total before it can raise the event again.
 */
using AndroidX.RecyclerView.Widget;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using System;

namespace FantasyNameGenerator.Droid.Listeners
{
    public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
        private readonly ILogger _logger;
        private LinearLayoutManager LayoutManager;

        public delegate void LoadMoreEventHandler(object sender, EventArgs e);
        public event LoadMoreEventHandler LoadMoreEvent;

        /// <summary>
        /// Starts true, so the first time the count grows past previousTotal (0) the listener is
        /// armed. It is set back to true after each raise.
        /// </summary>
        private bool loading = true;
        private int visibleThreshold = 20;
        public int previousTotal = 0;
        private int firstVisibleItem, visibleItemCount, totalItemCount;

        public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager, ILogger logger)
        {
            LayoutManager = layoutManager;
            _logger = logger;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            try
            {
                base.OnScrolled(recyclerView, dx, dy);

                visibleItemCount = recyclerView.ChildCount;
                totalItemCount = recyclerView.GetAdapter().ItemCount;
                firstVisibleItem = LayoutManager.FindFirstVisibleItemPosition();

                if (loading)
                {
                    // If the item count never grows after a raise, loading stays true and no
                    // further event is raised.
                    if (totalItemCount > previousTotal)
                    {
                        loading = false;
                        previousTotal = totalItemCount;
                    }
                }
                // Example: with 100 items, 10 visible and the first visible item at 70, the test
                // is 90 <= 90, so the event fires; at 69 it is 90 <= 89, so it does not.
                if (!loading && (totalItemCount - visibleItemCount)
                        <= (firstVisibleItem + visibleThreshold))
                {
                    LoadMoreEvent(this, null);
                    loading = true;
                }
            }
            catch (Exception ex) { _logger.LogError(ex, ""); }
        }
    }
}
