using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace FantasyNameGenerator.Droid.Bindings
{
    /// <summary>
    /// Binds an ImageView's tint: a transparent colour leaves the image untinted (the country
    /// flags), any other colour tints it.
    /// </summary>
    public class TintImageViewBinding : MvxAndroidTargetBinding<ImageView, System.Drawing.Color>
    {
        public TintImageViewBinding(ImageView target) : base(target)
        {
        }

        protected override void SetValueImpl(ImageView target, System.Drawing.Color value)
        {
            if (value.A == 0)
            {
                target.ClearColorFilter();
            }
            else
            {
                target.SetColorFilter(value.ToNativeColor());
            }
        }
    }
}
