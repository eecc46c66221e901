using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using System;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// A ViewPager whose swiping can be turned off, so MainActivity changes pages only from the
    /// bottom navigation.
    /// </summary>
    public class CustomViewPager : ViewPager
    {
        private bool _isPagingEnabled = true;

        public CustomViewPager(Context context) : base(context)
        {
        }

        public CustomViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The constructor Xamarin uses to wrap an existing Java object; without it, re-creating
        /// the view from Java can fail.
        /// </summary>
        protected CustomViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetPagingEnabled(bool enabled)
        {
            _isPagingEnabled = enabled;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // With paging off, touches are neither handled nor intercepted, so swipes reach the
            // children and pages change only from code.
            return _isPagingEnabled && base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return _isPagingEnabled && base.OnInterceptTouchEvent(ev);
        }
    }
}
