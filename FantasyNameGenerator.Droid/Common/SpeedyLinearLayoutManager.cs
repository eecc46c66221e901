using Android.Content;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// A vertical list layout whose smooth scrolling runs at its own, quicker speed.
    /// </summary>
    public class SpeedyLinearLayoutManager : LinearLayoutManager
    {
        private const float MILLISECONDS_PER_INCH = 10f;

        public SpeedyLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
        }

        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {
            var scroller = new SpeedySmoothScroller(recyclerView.Context);
            scroller.TargetPosition = position;
            StartSmoothScroll(scroller);
        }

        private class SpeedySmoothScroller : LinearSmoothScroller
        {
            public SpeedySmoothScroller(Context context) : base(context)
            {
            }

            protected override float CalculateSpeedPerPixel(DisplayMetrics displayMetrics)
            {
                // LinearSmoothScroller uses 25 ms per inch; 10 is 2.5 times quicker. At 440 dpi:
                // 10 / 440 ≈ 0.023 ms per pixel, so 1000 px take about 23 ms.
                return MILLISECONDS_PER_INCH / (float)displayMetrics.DensityDpi;
            }
        }
    }
}
