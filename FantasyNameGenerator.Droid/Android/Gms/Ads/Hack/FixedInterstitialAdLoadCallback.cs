using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using Android.Runtime;

namespace Android.Gms.Ads.Hack;

/// <summary>
/// Subclasses override OnAdLoaded. The Register attribute routes Java's onAdLoaded(InterstitialAd) call
/// to it through GetOnAdLoadedHandler, whose name must match the attribute's connector string.
/// </summary>
public abstract class FixedInterstitialAdLoadCallback : InterstitialAdLoadCallback
{
    [global::Android.Runtime.Register("onAdLoaded", "(Lcom/google/android/gms/ads/interstitial/InterstitialAd;)V", "GetOnAdLoadedHandler")]
    public virtual void OnAdLoaded(global::Android.Gms.Ads.Interstitial.InterstitialAd? interstitialAd)
    {
    }
    static Delegate? cb_onAdLoaded;
    static Delegate GetOnAdLoadedHandler()
    {
        // The delegate is built once and reused for every callback.
        if (cb_onAdLoaded == null)
            cb_onAdLoaded = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_onAdLoaded);
        return cb_onAdLoaded;
    }

    static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
    {
        // DoNotTransfer leaves the Java side owning both references.
        var __this = global::Java.Lang.Object.GetObject<Android.Gms.Ads.Hack.FixedInterstitialAdLoadCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
        var p0 = global::Java.Lang.Object.GetObject<Android.Gms.Ads.Interstitial.InterstitialAd>(native_p0, JniHandleOwnership.DoNotTransfer);
        __this.OnAdLoaded(p0);
    }
}
