using Android.Content;
using Android.Gms.Ads;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using Theme = FantasyNameGenerator.Models.Enums.Theme;

namespace FantasyNameGenerator.Droid;

public static class AndroidHelper
{
    /// <summary>
    /// Must run before the activity inflates its layout, or the chosen style does not apply.
    /// </summary>
    public static void SetTheme(Context context)
    {
        var theme = GetCurrentTheme();

        // A zero id is skipped so Context.SetTheme is never given an empty resource.
        if (theme != 0)
        {
            context.SetTheme(theme);
        }
    }

    /// <summary>
    /// Maps the saved Theme setting to its style resource. Any value without a case, including enum
    /// members added later, falls back to SinisterSlate.
    /// </summary>
    public static int GetCurrentTheme()
    {
        switch (SettingsService.SelectedTheme)
        {
            case Theme.GrayedGrape: return Resource.Style.AppTheme_GrayedGrape;
            case Theme.ElegantEggplant: return Resource.Style.AppTheme_ElegantEggplant;
            case Theme.MistyMountain: return Resource.Style.AppTheme_MistyMountain;
            case Theme.RomanticRhubarb: return Resource.Style.AppTheme_RomanticRhubarb;
            case Theme.SmokyBacon: return Resource.Style.AppTheme_SmokyBacon;
            case Theme.EarthyBrown: return Resource.Style.AppTheme_EarthyBrown;
            case Theme.MorningFog: return Resource.Style.AppTheme_MorningFog;
            case Theme.AntiqueBrass: return Resource.Style.AppTheme_AntiqueBrass;
            case Theme.SaharaSand: return Resource.Style.AppTheme_SaharaSand;
            case Theme.AcidCandy: return Resource.Style.AppTheme_AcidCandy;
            case Theme.MarzipanMoon: return Resource.Style.AppTheme_MarzipanMoon;
            case Theme.StarDust: return Resource.Style.AppTheme_StarDust;
            case Theme.NightLion: return Resource.Style.AppTheme_NightLion;
            case Theme.GingerLemonade: return Resource.Style.AppTheme_GingerLemonade;
            case Theme.PumpkinPie: return Resource.Style.AppTheme_PumpkinPie;
            case Theme.SpinachSmoothie: return Resource.Style.AppTheme_SpinachSmoothie;
            case Theme.GreenBean: return Resource.Style.AppTheme_GreenBean;
            case Theme.Strawberry: return Resource.Style.AppTheme_Strawberry;
            case Theme.Blueberry: return Resource.Style.AppTheme_Blueberry;
            case Theme.HunterTwilight: return Resource.Style.AppTheme_HunterTwilight;
            case Theme.SchoolOfMermaids: return Resource.Style.AppTheme_SchoolOfMermaids;
            case Theme.MidnightMystery: return Resource.Style.AppTheme_MidnightMystery;
            case Theme.GoldenAutumn: return Resource.Style.AppTheme_GoldenAutumn;
            default: return Resource.Style.AppTheme_SinisterSlate;
        }
    }

    /// <summary>
    /// Anchored adaptive banners take their width in dp, so the pixel width is divided by density.
    /// For example, 1080 px at density 2.75 gives 392 dp, because the cast truncates 392.7.
    /// </summary>
    public static AdSize GetAdSize(Context context)
    {
        var displayMetrics = context.Resources.DisplayMetrics;

        var displayWidth = displayMetrics.WidthPixels;
        var density = displayMetrics.Density;
        var adWidth = (int)(displayWidth / density);

        return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(context, adWidth);
    }
}
