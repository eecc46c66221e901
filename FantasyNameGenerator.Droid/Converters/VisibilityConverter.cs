/*
 * Maps a bool to an MvvmCross visibility, and the binding parameter decides whether false
 * collapses the view or only hides it.
 */
using MvvmCross.Plugin.Visibility;
using System;
using System.Globalization;
using MvvmCross.UI;
using MvvmCross;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;

namespace FantasyNameGenerator.Droid.Converters
{
    public class VisibilityConverter : MvxBaseVisibilityValueConverter<bool>
    {
        protected override MvxVisibility Convert(bool value, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return value ? MvxVisibility.Visible : MvxVisibility.Collapsed;
            }

            // Example: value false with parameter "hidden" gives Hidden, which keeps the view's
            // space in the layout.
            if (parameter.ToString() == "hidden")
            {
                return value ? MvxVisibility.Visible : MvxVisibility.Hidden;
            }

            // Any other parameter collapses the view even when value is true.
            return MvxVisibility.Collapsed;
        }
    }
}
