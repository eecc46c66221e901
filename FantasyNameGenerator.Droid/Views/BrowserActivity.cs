/*
 * Portrait activity that shows the privacy policy page in a WebView under a toolbar.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class BrowserActivity : BaseActivity<BrowserViewModel>
    {
        [BindView(Resource.Id.webview_content)]
        WebView webView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.layout_activity_browser);

            // Binding runs after SetContentView so webView can be found in the inflated layout.
            Cheeseknife.Bind(this);

            SetToolbar("Privacy Policy", true);

            webView.LoadUrl("https://www.appmaker.example/apps/fantasy-name-generator/privacy_policy.html");
            // A plain WebViewClient keeps followed links inside this WebView instead of handing
            // them to an external browser.
            webView.SetWebViewClient(new WebViewClient());
        }
    }
}
