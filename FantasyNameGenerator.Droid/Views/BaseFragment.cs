/*
 * Base for the app's MvvmCross fragments. OnCreateView inflates the layout named by FragmentId
 * with data binding, then Cheeseknife fills the fragment's view fields, which OnDestroyView clears
 * again. Subclasses get helpers to tune a RecyclerView and tint a menu icon; both log through the
 * view model's logger and swallow errors. The generic subclass adds a typed ViewModel.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using FantasyNameGenerator.Core;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Common;
using Microsoft.Extensions.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using System;

namespace FantasyNameGenerator.Droid.Views
{
    public abstract class BaseFragment : MvxFragment
    {
        /// <summary>
        /// Layout resource id that OnCreateView inflates; each subclass supplies its own.
        /// </summary>
        protected abstract int FragmentId { get; }

        public BaseViewModel BaseViewModel => ViewModel as BaseViewModel;

        public string TAG => GetType().Name;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded, and the view returned is the one inflated below with a
            // null root.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(FragmentId, null);

            Cheeseknife.Bind(this, view);

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Clears the bound fields after base teardown, so subclasses that unhook events on
            // bound views must do it before calling this.
            Cheeseknife.Reset(this);
        }

        protected void OptimizeRecyclerView(RecyclerView recyclerView)
        {
            BaseViewModel.logger.LogTrace(TAG + ".OptimizeRecyclerView");

            try
            {
                recyclerView.HasFixedSize = true;
                recyclerView.SetItemViewCacheSize(20);
                recyclerView.SetLayoutManager(new SpeedyLinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
            }
            catch (Exception ex)
            {
                BaseViewModel.logger.LogError(ex, "");
            }
        }

        protected void UpdateMenuItemColor(IMenuItem menuItem, Color color)
        {
            BaseViewModel.logger.LogTrace(TAG + ".UpdateMenuItemColor");

            try
            {
                // BlendModeColorFilter exists only from Android 10 (Q); older versions use the
                // PorterDuff overload, and both tint with SrcAtop, which recolours only the icon's
                // drawn pixels.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    menuItem?.Icon.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
                else
                    menuItem?.Icon.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            }
            catch (Exception ex)
            {
                BaseViewModel.logger.LogError(ex, "");
            }
        }
    }

    public abstract class BaseFragment<TViewModel> : BaseFragment
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            // Throws InvalidCastException if the attached view model is not a TViewModel.
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
