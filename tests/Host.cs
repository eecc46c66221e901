using Acr.UserDialogs;
using FantasyNameGenerator.Core;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Plugin.InAppBilling;
using Plugin.Settings;
using SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FantasyNameGenerator.Tests;

/// <summary>
/// Plays the Android host's part for the tests: registers the platform services (recording
/// stand-ins), gives the app a new data folder and starts App as Setup does.
/// </summary>
public class Host : IMvxViewPresenter, IPopupService, IHelperService, IDatabaseService
{
    /// <summary>
    /// Each host gets its own empty temp folder, so settings and the database start fresh. The
    /// copying constructor replaces it with the previous host's folder.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory().FullName;
    public List<IMvxViewModel> Shown { get; } = new();
    public List<MvxViewModelRequest> Requests { get; } = new();
    public List<string> Toasts { get; } = new();
    public List<string> Popups { get; } = new();
    public List<string> Copied { get; } = new();
    public InAppBillingImplementation Store { get; } = new();
    public Action? FirstButton, SecondButton;
    public bool IsConnected { get; set; } = true;

    public Host(bool start = true)
    {
        // The IoC container, CrossSettings.Current and CrossInAppBilling.Current are process-wide,
        // so two hosts cannot run at once. That is why test parallelization is disabled for the
        // assembly.
        MvxIoCProvider.Initialize();
        Mvx.IoCProvider.RegisterSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
        Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
        Mvx.IoCProvider.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
        // Every navigation ends in Show below, which records the view model instead of opening a
        // screen.
        Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(this);
        // Built lazily, on first resolve, after the loader and presenter above are registered.
        Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
        Mvx.IoCProvider.RegisterSingleton<IPopupService>(this);
        Mvx.IoCProvider.RegisterSingleton<IHelperService>(this);
        Mvx.IoCProvider.RegisterSingleton<IDatabaseService>(this);
        CrossSettings.Current = new SettingsImplementation(Path.Combine(Folder, "settings.json"));
        CrossInAppBilling.Current = Store;
        UserDialogs.Instance = new UserDialogsImplementation();
        // With start false, the copying constructor can point Folder and settings at the previous
        // run before App initializes.
        if (start) Start();
    }

    /// <summary>A second start on the same folder, as when the app is opened again.</summary>
    public Host(Host previous) : this(false)
    {
        // Set before Start and before Connection is first read, so settings and the database both
        // open in the earlier folder.
        Folder = previous.Folder;
        CrossSettings.Current = new SettingsImplementation(Path.Combine(Folder, "settings.json"));
        Start();
    }

    private void Start()
    {
        var app = new App();
        app.Initialize();
    }

    public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

    /// <summary>Navigates as a view would, and returns the view model the presenter was handed.</summary>
    public async Task<T> Open<T>() where T : class, IMvxViewModel
    {
        await Resolve<IMvxNavigationService>().Navigate<T>();
        return Created<T>();
    }

    public async Task<T> Open<T, TParameter>(TParameter parameter) where T : class, IMvxViewModel<TParameter>
    {
        await Resolve<IMvxNavigationService>().Navigate<T, TParameter>(parameter);
        return Created<T>();
    }

    /// <summary>The last shown view model of that type, after its view was created and appeared.</summary>
    public T Created<T>() where T : class, IMvxViewModel
    {
        // Throws if no view model of that type was shown, which fails the test at the navigation
        // that went wrong.
        var viewModel = Shown.OfType<T>().Last();
        viewModel.ViewCreated();
        viewModel.ViewAppeared();
        return viewModel;
    }

    /// <summary>Opens Random names from Home, as a PRO user does.</summary>
    public async Task<Core.ViewModels.NameGeneratorViewModel> OpenRandomNames()
    {
        // Set before Home opens, so the menu runs as for a PRO user.
        SettingsService.IsProActive = true;
        var home = await Open<Core.ViewModels.HomeViewModel>();
        // Relies on Random names being the first menu item.
        await home.SelectMenuItemCommand.ExecuteAsync(home.MenuItems[0]);
        var generator = Created<Core.ViewModels.NameGeneratorViewModel>();
        // Results are filled in the background, so this waits for the first batch.
        await Until(() => generator.Results.Count > 0);
        return generator;
    }

    /// <summary>Opens a category's type list from Home's menu, once its types are loaded.</summary>
    public async Task<Core.ViewModels.TypeViewModel> OpenTypes(Category category)
    {
        var home = await Open<Core.ViewModels.HomeViewModel>();
        await home.SelectMenuItemCommand.ExecuteAsync(home.MenuItems.Single(x => x.Category == category));
        var types = Created<Core.ViewModels.TypeViewModel>();
        await Until(() => types.Types != null);
        return types;
    }

    /// <summary>Picks a type on its category's list (Home, category, type) and returns the generator it opens.</summary>
    public async Task<T> OpenGenerator<T>(Category category, string typeName) where T : class, IMvxViewModel
    {
        var types = await OpenTypes(category);
        await types.SelectTypeCommand.ExecuteAsync(types.Types.Single(x => x.Name == typeName));
        // Selecting a type may navigate after the command returns, so this waits until the newest
        // shown view model is a T.
        await Until(() => Shown.Last() is T);
        return Created<T>();
    }

    /// <summary>Picks a tag on the Tags screen that an add or edit form opens, then shows the form again.</summary>
    public async Task PickTag(IMvxViewModel form, MvvmCross.Commands.IMvxAsyncCommand addTagsCommand, string name)
    {
        await addTagsCommand.ExecuteAsync();
        var tags = Created<Core.ViewModels.TagsViewModel>();
        await Until(() => tags.Tags != null);
        await tags.ChangeTagSelection(tags.Tags!.Single(x => x.Name == name).Id, true);
        await Close(tags);
        // Raised again because the form is visible once more and must pick up the chosen tag.
        form.ViewAppeared();
    }

    /// <summary>Runs the app start (UpdateActivity's StartUpdate) and waits for its navigation.</summary>
    public async Task<IMvxViewModel> StartUp()
    {
        await Resolve<IMvxAppStart>().StartAsync();
        var update = Shown.OfType<Core.ViewModels.UpdateViewModel>().Single();
        // Counted before StartUpdate, so the wait below is for a navigation that StartUpdate
        // causes.
        var count = Shown.Count;
        update.StartUpdate();
        await Until(() => Shown.Count > count);
        return Shown.Last();
    }

    public static async Task Until(Func<bool> condition)
    {
        // Polls up to 200 times at 25 ms, about 5 seconds. The assert then checks once more, so a
        // timeout fails the test rather than passing silently.
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(25);
        Assert.True(condition());
    }

    public Task<bool> Show(MvxViewModelRequest request)
    {
        Requests.Add(request);
        // Only instance requests are handled here. Any other request type throws on this cast.
        Shown.Add(((MvxViewModelInstanceRequest)request).ViewModelInstance);
        return Task.FromResult(true);
    }

    /// <summary>
    /// Returns false when the view model was not on the shown list.
    /// </summary>
    public Task<bool> Close(IMvxViewModel viewModel) => Task.FromResult(Shown.Remove(viewModel));

    // IDatabaseService
    private SQLiteAsyncConnection? _connection;
    /// <summary>
    /// Opened on first use, so it uses whatever Folder holds at that moment. The true argument
    /// stores DateTime values as ticks.
    /// </summary>
    public SQLiteAsyncConnection Connection => _connection ??= new SQLiteAsyncConnection(Path.Combine(Folder, "fantasynamegenerator.sqlite"), true);

    // IPopupService: records what is shown; a test presses the buttons.
    public string InputText_1 { get; set; } = "";
    public string InputText_2 { get; set; } = "";
    public Action<string>? OnToast;
    public void ShowToast(string message, bool isLongToastLength = false)
    {
        // Called before the toast is recorded, so a test can take a snapshot at the moment the app
        // reports that work is done.
        OnToast?.Invoke(message);
        Toasts.Add(message);
    }
    public void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText = null, Action secondButtonAction = null, bool isCancelable = true)
    {
        Popups.Add(title);
        // Each popup overwrites the previous buttons. A test always presses the buttons of the
        // latest popup.
        FirstButton = firstButtonAction;
        SecondButton = secondButtonAction;
    }
    public void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", Action action = null) => Toasts.Add(message);
    public void DismissSnackBar() { }
    public List<CheckBoxModel> CheckBoxes { get; private set; } = new();
    public void ShowCheckBoxPopup(string title, List<CheckBoxModel> items, Action actionSave, Action actionCancel)
    {
        // Kept so a test can change the check boxes before pressing save.
        CheckBoxes = items;
        ShowPopup(title, "", "", actionSave, "", actionCancel);
    }
    public void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel) => ShowPopup(title, "", "", actionSave, "", actionCancel);
    public void ShowInputPopup(string title, string hint, Action buttonAction, InputType inputType, string inputText = "") => ShowPopup(title, hint, "", buttonAction);
    public void ShowInputPopup2(string title, string firstHint, string secondHint, Action buttonAction, InputType firstInputType, InputType secondInputType, string firstInputText = "", string secondInputText = "") => ShowPopup(title, firstHint, "", buttonAction);

    // IHelperService
    public string VersionName => "1.0.0";
    public void ShowMarket() => Popups.Add("market");
    public void SendMail(string email, string subject) => Popups.Add("mail " + email);
    public bool CopyText(string text)
    {
        Copied.Add(text);
        // Copying always reports success.
        return true;
    }
}
