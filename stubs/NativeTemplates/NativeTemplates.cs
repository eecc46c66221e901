// Stand-in for Google's native ad templates (TemplateView, NativeTemplateStyle), which Google
// publishes only as source and no package registry serves. A plain view: it takes the template's
// background and shows the ad's headline. Compiled into the Android head only.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;

namespace Com.Google.Android.Ads.NativeTemplates
{
    [Register("com/google/android/ads/nativetemplates/TemplateView")]
    public class TemplateView : FrameLayout
    {
        private readonly TextView _headline;

        public TemplateView(Context context) : this(context, null)
        {
        }

        public TemplateView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _headline = new TextView(context);
            AddView(_headline);
        }

        protected TemplateView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetStyles(NativeTemplateStyle styles)
        {
            Background = styles.MainBackgroundColor;
        }

        public void SetNativeAd(global::Android.Gms.Ads.NativeAd.NativeAd nativeAd)
        {
            _headline.Text = nativeAd.Headline;
        }
    }

    public class NativeTemplateStyle
    {
        public ColorDrawable MainBackgroundColor { get; private set; }

        public class Builder
        {
            private readonly NativeTemplateStyle _style = new NativeTemplateStyle();

            public Builder WithMainBackgroundColor(ColorDrawable mainBackgroundColor)
            {
                _style.MainBackgroundColor = mainBackgroundColor;
                return this;
            }

            public NativeTemplateStyle Build()
            {
                return _style;
            }
        }
    }
}
