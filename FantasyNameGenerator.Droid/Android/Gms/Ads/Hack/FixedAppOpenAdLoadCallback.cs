/*
 * Exposes the Java onAdLoaded callback of the app-open ad load callback as a virtual OnAdLoaded
 * method that subclasses override. The Register attribute points Java at GetOnAdLoadedHandler.
 * That method builds a delegate to n_onAdLoaded once and reuses it. n_onAdLoaded turns the raw JNI
 * handles into managed objects and forwards them to OnAdLoaded.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.AppOpen;
using Android.Runtime;

namespace Android.Gms.Ads.Hack;

public abstract class FixedAppOpenAdLoadCallback : AppOpenAd.AppOpenAdLoadCallback
{
    [global::Android.Runtime.Register("onAdLoaded", "(Lcom/google/android/gms/ads/appopen/AppOpenAd;)V", "GetOnAdLoadedHandler")]
    public virtual void OnAdLoaded(global::Android.Gms.Ads.AppOpen.AppOpenAd? appOpenAd)
    {
    }
    static Delegate? cb_onAdLoaded;
    static Delegate GetOnAdLoadedHandler()
    {
        if (cb_onAdLoaded == null)
            cb_onAdLoaded = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_onAdLoaded);
        return cb_onAdLoaded;
    }

    static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
    {
        // DoNotTransfer leaves ownership of both handles with the Java side, so wrapping them here
        // does not release them.
        var __this = global::Java.Lang.Object.GetObject<Android.Gms.Ads.Hack.FixedAppOpenAdLoadCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
        var p0 = global::Java.Lang.Object.GetObject<Android.Gms.Ads.AppOpen.AppOpenAd>(native_p0, JniHandleOwnership.DoNotTransfer);
        __this.OnAdLoaded(p0);
    }
}
