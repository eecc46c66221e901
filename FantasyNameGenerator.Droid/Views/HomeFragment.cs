/*
 * Declares the home tab as an MvvmCross fragment, which the tab-layout presenter places into the
 * main screen's view pager; its only own code is the choice of layout to inflate.
 */
using Android.Runtime;
using AndroidX.ViewPager.Widget;
using FantasyNameGenerator.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace FantasyNameGenerator.Droid.Views
{
    /// <summary>
    /// The two attributes let the presenter match the host by MainViewModel or by MainActivity.
    /// </summary>
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabLayout_themeactivity, ViewPagerResourceId = Resource.Id.viewPager_mainactivity, ActivityHostViewModelType = typeof(MainViewModel))]
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabLayout_themeactivity, ViewPagerResourceId = Resource.Id.viewPager_mainactivity, FragmentHostViewType = typeof(MainActivity))]
    [Register("HomeFragment")]
    public class HomeFragment : BaseFragment<HomeViewModel>
    {
        protected override int FragmentId => Resource.Layout.home_fragment;
    }
}
