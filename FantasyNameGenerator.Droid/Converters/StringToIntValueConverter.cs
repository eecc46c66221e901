/*
 * Turns a drawable resource name into its Android resource ID, looked up in the current activity's
 * package, so a bound string can pick an image.
 */
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace FantasyNameGenerator.Droid.Converters
{
    public class StringToIntValueConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or empty names give 0, the same value GetIdentifier returns for a name it
            // cannot find.
            if (string.IsNullOrEmpty(value)) return 0;
            return Platform.CurrentActivity.Resources.GetIdentifier(value, "drawable", Platform.CurrentActivity.PackageName);
        }
    }
}
