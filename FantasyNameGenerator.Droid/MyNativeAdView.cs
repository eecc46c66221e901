/*
 * Frame layout that shows a loaded native ad. It inflates item_native_ad into itself and finds the
 * TemplateView inside. It then gives the template a white main background style and hands it the
 * ad.
 */
using Android.Content;
using Android.Gms.Ads.NativeAd;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Ads.NativeTemplates;
using FrameLayout = Android.Widget.FrameLayout;

namespace FantasyNameGenerator.Droid;

public class MyNativeAdView : FrameLayout
{
    public MyNativeAdView(Context context, NativeAd nativeAd) : base(context)
    {
        Init(nativeAd);
    }

    void Init(NativeAd nativeAd)
    {
        var inflater = (LayoutInflater)Context.GetSystemService("layout_inflater");
        // Passing this as root attaches the inflated views to this layout, and Inflate then
        // returns the root, so container is this view.
        var container = inflater.Inflate(Resource.Layout.item_native_ad, this) as FrameLayout;

        var template = container.FindViewById<TemplateView>(Resource.Id.my_template_native);
        var styles = new NativeTemplateStyle
                     .Builder()
                     .WithMainBackgroundColor(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.White))
                     .Build();
        template.SetStyles(styles);
        template.SetNativeAd(nativeAd);
    }
}
