/*
 * Serves as one page of the theme store and shows a theme's background drawable in an image view.
 * The drawable name travels in the Arguments bundle rather than a field, so a fragment that the
 * system recreates through the empty constructor still finds it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using FantasyNameGenerator.Models;
using AndroidX.Fragment.App;
using CheeseBind;

namespace FantasyNameGenerator.Droid.Views
{
    public class ThemeFragment : Fragment
    {
        [BindView(Resource.Id.imageview_themefragment)] ImageView imageView;

        /// <summary>
        /// Used by the system when it recreates the page; the background comes back with Arguments.
        /// </summary>
        public ThemeFragment() { }

        public ThemeFragment(ThemeModel theme)
        {
            Arguments = new Bundle();
            Arguments.PutString(nameof(ThemeModel.Background), theme.Background);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.theme_fragment, container, false);
            Cheeseknife.Bind(this, view);

            // GetIdentifier resolves the stored name to a drawable id in this app's package and
            // returns 0 when no drawable has that name.
            imageView.SetImageResource(Activity.Resources.GetIdentifier(
                Arguments.GetString(nameof(ThemeModel.Background)),
                "drawable",
                Activity.PackageName));

            return view;
        }
    }
}
