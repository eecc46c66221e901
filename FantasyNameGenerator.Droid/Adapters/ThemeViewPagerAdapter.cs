/*
 * Supplies a ViewPager2 with one ThemeFragment per theme, built from the theme at the same index
 * of the given list.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using FantasyNameGenerator.Droid.Views;
using FantasyNameGenerator.Models;

namespace FantasyNameGenerator.Droid.Adapters
{
    public class ThemeViewPagerAdapter(FragmentActivity fragmentActivity, List<ThemeModel> themes) : FragmentStateAdapter(fragmentActivity)
    {
        private readonly List<ThemeModel> _themes = themes;

        public override int ItemCount => _themes.Count;

        public override Fragment CreateFragment(int position) => new ThemeFragment(_themes[position]);
    }
}
