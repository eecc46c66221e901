/*
 * Shows the about screen by inflating its layout, binding the view fields with CheeseBind, and
 * then rendering an HTML-formatted string resource into the attribution text view.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using FantasyNameGenerator.Core.ViewModels;
using CheeseBind;

namespace FantasyNameGenerator.Droid.Views
{
    /// <summary>
    /// NoHistory drops this screen from the back stack once the user leaves it.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true, LaunchMode = LaunchMode.SingleTop)]
    public class AboutActivity : BaseActivity<AboutViewModel>
    {
        [BindView(Resource.Id.attribute_textview)] TextView attributeTextView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.about_layout);
            Cheeseknife.Bind(this);

            // On Android N (API 24) and later the overload with a mode flag is used, and older
            // versions fall back to the single-argument form.
            attributeTextView.TextFormatted = Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N ? Html.FromHtml(GetString(Resource.String.data_from_textview_text), FromHtmlOptions.ModeLegacy) : Html.FromHtml(GetString(Resource.String.data_from_textview_text));
        }
    }
}
