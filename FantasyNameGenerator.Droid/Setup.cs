/*
 * Configures MvvmCross for Android. It adds the recycler view assembly to the view lookup,
 * registers platform services and a replacement view-model cache, adds a TintColor binding for
 * image views, and loads three plugins. Logging goes through Serilog to the Android log and a
 * Crashlytics sink. The nested presenter lets a navigation request clear the activity back stack.
 * OverrideSingleViewModelCache hands one view model to the next activity by matching a random key
 * stored in the bundle.
 */
using System.Collections.Generic;
using System.Reflection;
using FantasyNameGenerator.Core;
using FantasyNameGenerator.Droid.Bindings;
using FantasyNameGenerator.Droid.Services;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Visibility.Platforms.Android;
using Serilog;
using Serilog.Extensions.Logging;
using Serilog.Sinks.Xamarin;
using LoggerConfiguration = Serilog.LoggerConfiguration;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;

namespace FantasyNameGenerator.Droid;

public class Setup : MvxAndroidSetup<FantasyNameGenerator.Core.App>
{
    class CustomViewPresenter : MvxAndroidViewPresenter
    {
        public CustomViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
            : base(androidViewAssemblies)
        {
        }

        protected override Android.Content.Intent CreateIntentForRequest(MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            var intent = base.CreateIntentForRequest(request);

            // The flags are added only when presentation values hold ClearBackStack equal to the
            // exact string "True"; "true" does not match. The three flags together start the
            // target as a new task with earlier activities removed.
            if (request.PresentationValues != null)
                if (request.PresentationValues.ContainsKey("ClearBackStack"))
                    if (request.PresentationValues["ClearBackStack"] == "True")
                    {
                        intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                        intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                        intent.AddFlags(Android.Content.ActivityFlags.ClearTask);
                    }

            return intent;
        }
    }

    protected override IEnumerable<Assembly> AndroidViewAssemblies
    {
        get
        {
            var assemblies = new List<Assembly>(base.AndroidViewAssemblies);
            // Adds the assembly holding MvxRecyclerView so its view types are among those searched
            // for views.
            assemblies.Add(typeof(MvxRecyclerView).Assembly);
            return assemblies;
        }
    }

    protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
    {
        base.InitializeFirstChance(iocProvider);

        // These singletons are registered in the first-chance step, ahead of later setup and
        // view-model creation that may resolve them.
        Mvx.IoCProvider.RegisterSingleton<IPopupService>(new PopupService());
        Mvx.IoCProvider.RegisterSingleton<IHelperService>(new HelperService());
        Mvx.IoCProvider.RegisterSingleton<IDatabaseService>(new DatabaseService());

        // Replaces the MvvmCross single view-model cache with the key-checked class defined below.
        Mvx.IoCProvider.RegisterSingleton<IMvxSingleViewModelCache>(new OverrideSingleViewModelCache());
    }

    protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
    {
        base.FillTargetFactories(registry);
        // Lets layouts bind a TintColor property on any ImageView, handled by
        // TintImageViewBinding.
        registry.RegisterCustomBindingFactory<Android.Widget.ImageView>("TintColor", view => new TintImageViewBinding(view));
    }

    public override void LoadPlugins(IMvxPluginManager pluginManager)
    {
        base.LoadPlugins(pluginManager);

        pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Messenger.Plugin>(true);
        pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Visibility.Platforms.Android.Plugin>(true);
        pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Color.Platforms.Android.Plugin>(true);
    }

    protected override ILoggerProvider CreateLogProvider()
    {
        return new SerilogLoggerProvider();
    }

    protected override ILoggerFactory CreateLogFactory()
    {
        var crashlytics = new CrashlyticsLogger(null);

        // This sets the global Serilog logger, which the parameterless SerilogLoggerFactory and
        // SerilogLoggerProvider write to. With the Debug minimum, LogTrace entries map to Verbose
        // and are dropped, including those BaseActivity writes.
        Log.Logger = new LoggerConfiguration()
                     .MinimumLevel.Debug()
                     .WriteTo.AndroidLog(outputTemplate: "[{Level}] {Message:l}{NewLine:l}{Exception:l}")
                     .WriteTo.Sink(crashlytics)
                     .CreateLogger();
        return new SerilogLoggerFactory();
    }

    protected override IMvxAndroidViewPresenter CreateViewPresenter()
    {
        return new CustomViewPresenter(AndroidViewAssemblies);
    }
}

[MvvmCross.Preserve(AllMembers = true)]
public class OverrideSingleViewModelCache : IMvxSingleViewModelCache
{
    /// <summary>
    /// Bundle key under which the cache id of the held view model is stored.
    /// </summary>
    private const string BundleCacheKey = "__mvxVMCacheKey";

    /// <summary>
    /// Only one view model is held at a time, and each Cache call replaces the previous one along
    /// with its key.
    /// </summary>
    private string _currentCacheKey;
    private MvvmCross.ViewModels.IMvxViewModel _viewModel;

    public void Cache(MvvmCross.ViewModels.IMvxViewModel toCache, Android.OS.Bundle bundle)
    {
        // A null view model returns early, leaving the previous entry and the bundle unchanged.
        if (toCache == null)
            return;

        // Each call makes a fresh GUID, so a bundle written by an earlier Cache call no longer
        // matches.
        var newKey = System.Guid.NewGuid();
        _currentCacheKey = newKey.ToString();
        _viewModel = toCache;
        bundle.PutString(BundleCacheKey, _currentCacheKey);
    }

    /// <summary>
    /// The held model is always cleared first, so it is handed out at most once. It is returned
    /// only when the bundle key equals the current key. A null bundle, a missing key, a different
    /// key or a second call all return null. For example, after Cache writes key K, the first call
    /// with K returns the model and a repeat call returns null.
    /// </summary>
    public MvvmCross.ViewModels.IMvxViewModel GetAndClear(Android.OS.Bundle bundle)
    {
        var toReturn = _viewModel;
        _viewModel = null;

        var cacheKey = bundle?.GetString(BundleCacheKey, null);
        if (cacheKey != null)
            if (cacheKey == _currentCacheKey)
                if (toReturn != null)
                    return toReturn;

        return null;
    }
}
