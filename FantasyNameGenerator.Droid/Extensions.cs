/*
 * Converts a dp count to whole pixels using the display metrics of the current MAUI activity; the
 * cast truncates any fraction.
 */
using Android.App;
using Android.Util;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;

namespace FantasyNameGenerator.Droid;

public static class Extensions
{
    public static int ToPx(this int dp)
    {
        return (int)TypedValue.ApplyDimension(
            ComplexUnitType.Dip, dp,
            Platform.CurrentActivity.Resources.DisplayMetrics);
    }
}
