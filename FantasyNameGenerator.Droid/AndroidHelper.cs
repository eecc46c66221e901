/*
 * Maps the user's saved theme choice to an Android style resource and applies it to a context. It
 * also computes an anchored adaptive banner size from the screen width. SetTheme depends on
 * GetCurrentTheme, which reads SettingsService.SelectedTheme. BaseActivity calls SetTheme before
 * base.OnCreate, ahead of view creation.
 */
using Android.Content;
using Android.Gms.Ads;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using Theme = FantasyNameGenerator.Models.Enums.Theme;

namespace FantasyNameGenerator.Droid;

public static class AndroidHelper
{
    public static void SetTheme(Context context)
    {
        var theme = GetCurrentTheme();

        // The guard skips applying a zero id. GetCurrentTheme's switch has a default, so it
        // returns a style id for every value it receives.
        if (theme != 0)
        {
            context.SetTheme(theme);
        }
    }

    public static int GetCurrentTheme()
    {
        switch (SettingsService.SelectedTheme)
        {
            case Theme.Background_1: return Resource.Style.AppTheme_GrayedGrape;
            case Theme.Background_2: return Resource.Style.AppTheme_ElegantEggplant;
            case Theme.Background_3: return Resource.Style.AppTheme_MistyMountain;
            case Theme.Background_4: return Resource.Style.AppTheme_RomanticRhubarb;
            case Theme.Background_5: return Resource.Style.AppTheme_SmokyBacon;
            case Theme.Background_6: return Resource.Style.AppTheme_EarthyBrown;
            case Theme.Background_7: return Resource.Style.AppTheme_MorningFog;
            case Theme.Background_8: return Resource.Style.AppTheme_AntiqueBrass;
            case Theme.Background_9: return Resource.Style.AppTheme_SaharaSand;
            case Theme.Background_10: return Resource.Style.AppTheme_AcidCandy;
            case Theme.Background_11: return Resource.Style.AppTheme_MarzipanMoon;
            case Theme.Background_12: return Resource.Style.AppTheme_StarDust;
            case Theme.Background_13: return Resource.Style.AppTheme_NightLion;
            case Theme.Background_14: return Resource.Style.AppTheme_GingerLemonade;
            case Theme.Background_15: return Resource.Style.AppTheme_PumpkinPie;
            case Theme.Background_16: return Resource.Style.AppTheme_SpinachSmoothie;
            case Theme.Background_17: return Resource.Style.AppTheme_GreenBean;
            case Theme.Background_18: return Resource.Style.AppTheme_Strawberry;
            case Theme.Background_19: return Resource.Style.AppTheme_Blueberry;
            case Theme.Background_20: return Resource.Style.AppTheme_HunterTwilight;
            case Theme.Background_21: return Resource.Style.AppTheme_SchoolOfMermaids;
            case Theme.Background_22: return Resource.Style.AppTheme_MidnightMystery;
            case Theme.Background_23: return Resource.Style.AppTheme_GoldenAutumn;
            // Any value not listed above falls back to SinisterSlate, including values beyond
            // Background_23.
            default: return Resource.Style.AppTheme_SinisterSlate;
        }
    }

    public static AdSize GetAdSize(Context context)
    {
        var displayMetrics = context.Resources.DisplayMetrics;

        var displayWidth = displayMetrics.WidthPixels;
        var density = displayMetrics.Density;
        // Converts the physical pixel width to density-independent units. For example, 1080 px at
        // density 2.625 gives 411.43, which the int cast truncates to 411.
        var adWidth = (int)(displayWidth / density);

        // The adaptive banner API takes the width in dp and returns a size whose height suits the
        // current orientation.
        return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(context, adWidth);
    }
}
