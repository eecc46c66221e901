// The console host: does the Android head's part (its Setup, presenter and views) on a machine
// without Android. It registers the platform services as console stand-ins, starts App, shows each
// screen that navigation presents, and turns typed lines into the calls a view makes.
using System.Collections;
using System.Reflection;
using Acr.UserDialogs;
using FantasyNameGenerator.Core;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Core.ViewModels.Main.Settings;
using FantasyNameGenerator.Example;
using PurchaseResult = FantasyNameGenerator.Models.Enums.PurchaseResult;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Plugin.Settings;

var folder = Path.GetFullPath(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
Directory.CreateDirectory(folder);
Console.WriteLine($"Fantasy Name Generator: data in {folder}. Type help for the commands.");

var popups = new PopupService();
var host = new ConsoleHost(popups);
CrossSettings.Current = new SettingsImplementation(Path.Combine(folder, "settings.json"));
Mvx.IoCProvider.RegisterSingleton<ILoggerFactory>(LoggerFactory.Create(b => b.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace).SetMinimumLevel(LogLevel.Error)));
Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
Mvx.IoCProvider.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(host);
Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
Mvx.IoCProvider.RegisterSingleton<IPopupService>(popups);
Mvx.IoCProvider.RegisterSingleton<IHelperService>(new HelperService());
Mvx.IoCProvider.RegisterSingleton<IDatabaseService>(new DatabaseService(folder));

new App().Initialize();
await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
await host.Settle();

while (true)
{
    Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null || line.Trim() == "quit") break;
    try
    {
        if (popups.IsWaiting)
        {
            popups.Answer(line);
            await host.Settle(true);
        }
        else if (await host.Run(line.Trim())) await host.Settle();
    }
    catch (Exception exception)
    {
        Console.WriteLine($"[error] {(exception as TargetInvocationException)?.InnerException?.Message ?? exception.Message}");
    }
}

/// <summary>
/// The presenter and the views: keeps the open screens, calls their lifecycle, runs what each
/// activity runs by itself, prints the current screen and calls its members by reflection.
/// </summary>
class ConsoleHost : IMvxViewPresenter
{
    // The fragments that MainActivity hosts as tabs (their MvxTabLayoutPresentation in the Android head).
    private static readonly Type[] Tabs = { typeof(HomeViewModel), typeof(FavoritesViewModel), typeof(SettingsViewModel) };
    // The category pages that FavoritesFragment builds, in its order.
    private static readonly string[] FavoritePages = { "Ancient", "Fantasy", "Items", "Place", "Real", "Other" };

    private readonly PopupService _popups;
    private readonly List<IMvxViewModel> _screens = new();
    // The screens in the order they were last shown: closing one shows the one shown before it.
    private readonly List<IMvxViewModel> _history = new();
    private IMvxViewModel _current;
    private IMvxViewModel _printed;

    public ConsoleHost(PopupService popups) => _popups = popups;

    public Task<bool> Show(MvxViewModelRequest request)
    {
        var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
        if (request.PresentationValues != null && request.PresentationValues.TryGetValue("ClearBackStack", out var clear) && clear == "True")
        {
            lock (_screens) _screens.ToList().ForEach(Destroy);
        }
        Open(viewModel, !Tabs.Contains(viewModel.GetType()) || !Tabs.Contains(_current?.GetType()));
        return Task.FromResult(true);
    }

    public Task<bool> Close(IMvxViewModel viewModel)
    {
        Destroy(viewModel);
        return Task.FromResult(true);
    }

    private void Open(IMvxViewModel viewModel, bool makeCurrent)
    {
        lock (_screens) _screens.Add(viewModel);
        viewModel.ViewCreated();
        if (makeCurrent) SwitchTo(viewModel);
        switch (viewModel)
        {
            case UpdateViewModel update:
                // UpdateActivity: no ad to show, so the update starts at once.
                update.StartUpdate();
                break;
            case MainViewModel main:
                // MainActivity opens Home, Favourites and Settings as its tabs and shows Home.
                main.ShowInitialViewModelsCommand.ExecuteAsync().GetAwaiter().GetResult();
                SwitchTo(_screens.OfType<HomeViewModel>().Last());
                break;
            case FavoritesViewModel:
                // FavoritesFragment: one FavoritesAndroidViewModel a category page.
                foreach (var category in FavoritePages)
                {
                    var page = (FavoritesAndroidViewModel)Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(
                        new MvxViewModelRequest<FavoritesAndroidViewModel>(new MvxBundle(new Dictionary<string, string> { { "Category", category } }), null), null);
                    Open(page, false);
                    page.SetAllTags();
                }
                break;
            case ThemeViewModel theme:
                // ThemeActivity: availability first, then the page of the theme in use.
                theme.CheckThemeAvailability().GetAwaiter().GetResult();
                ShowThemePage(theme, theme.Themes.FindIndex(x => x.Theme == SettingsService.SelectedTheme));
                break;
        }
    }

    private void SwitchTo(IMvxViewModel viewModel)
    {
        _current = viewModel;
        _history.Remove(viewModel);
        _history.Add(viewModel);
        viewModel.ViewAppeared();
        // ViewPagerItemFragment tells the favourites screen which category it shows.
        (viewModel as FavoritesAndroidViewModel)?.UpdateCategory();
    }

    private void Destroy(IMvxViewModel viewModel)
    {
        lock (_screens) _screens.Remove(viewModel);
        _history.Remove(viewModel);
        viewModel.ViewDestroy();
        if (_current == viewModel)
        {
            _current = null;
            var previous = _history.LastOrDefault() ?? _screens.LastOrDefault();
            if (previous != null) SwitchTo(previous);
        }
    }

    /// <summary>Waits until the screen's background work is done, then prints the current screen if it changed.</summary>
    public async Task Settle(bool print = false)
    {
        await Task.Delay(150);
        // A loader, or UpdateActivity's splash, stays until the screen's work is done.
        for (var i = 0; i < 600 && (((UserDialogs.Instance as UserDialogsImplementation)?.IsLoading ?? false) || _current is UpdateViewModel); i++)
            await Task.Delay(50);
        await Task.Delay(100);
        if (_current != null && !_popups.IsWaiting && (print || _current != _printed)) Print();
    }

    public async Task<bool> Run(string line)
    {
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var name = words.FirstOrDefault() ?? "";
        var argument = words.Length > 1 ? words[1] : null;
        switch (name)
        {
            case "":
                Print();
                return false;
            case "help":
                Console.WriteLine("<command or method> [argument]: run it (a number picks that item of the screen's list)");
                Console.WriteLine("<command> <n>: that command of item n; <property> <value>: set it");
                Console.WriteLine("favourites page: move <from> <to>, delete <n>; name generator: filter Male|Female|none; theme store: select <n>");
                Console.WriteLine("screens: list the open screens; switch <n>: go to one; back: close this one; quit");
                return false;
            case "screens":
                lock (_screens)
                    for (var i = 0; i < _screens.Count; i++)
                        Console.WriteLine($"  {i + 1}. {Describe(_screens[i])}{(_screens[i] == _current ? "  (shown)" : "")}");
                return false;
            case "switch":
                SwitchTo(_screens[int.Parse(argument) - 1]);
                await Settle(true);
                return false;
            case "back":
                Destroy(_current);
                return true;
        }

        if (!await RunViewPart(name, argument)) await RunMember(name, argument);
        // A popup that waits for its answer stays the last thing shown.
        if (_current == _printed && !_popups.IsWaiting) await Settle(true);
        return !_popups.IsWaiting;
    }

    /// <summary>Runs a command or method of the screen, or of an item of its list, or sets a property.</summary>
    private async Task RunMember(string name, string argument)
    {
        var type = _current.GetType();
        var property = type.GetProperty(name);
        var methods = type.GetMethods().Where(m => m.Name == name && !m.IsSpecialName);
        if (property == null && !methods.Any() && int.TryParse(argument, out var number))
        {
            // A command that the item template binds on each list item: that command of item n.
            var item = Lists(_current).Select(list => list.Value.Cast<object>().ElementAtOrDefault(number - 1))
                                      .FirstOrDefault(x => x?.GetType().GetProperty(name)?.GetValue(x) is IMvxCommand)
                       ?? throw new InvalidOperationException($"{type.Name} and its item {number} have no member {name}");
            await Execute((IMvxCommand)item.GetType().GetProperty(name).GetValue(item), null);
        }
        else if (property != null && property.GetValue(_current) is IMvxCommand command)
        {
            await Execute(command, argument);
        }
        else if (property != null && property.CanWrite)
        {
            property.SetValue(_current, Convert(argument, property.PropertyType));
        }
        else
        {
            var method = methods.FirstOrDefault()
                         ?? throw new InvalidOperationException($"{type.Name} has no member {name}");
            var parameters = method.GetParameters();
            var arguments = parameters.Length == 1 ? new[] { argument } : argument?.Split(' ') ?? Array.Empty<string>();
            var result = method.Invoke(_current, parameters.Select((p, i) => Convert(i < arguments.Length ? arguments[i] : null, p.ParameterType)).ToArray());
            if (result is Task task) await task;
        }
    }

    private async Task Execute(IMvxCommand command, string argument)
    {
        var parameterType = command.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxCommand<>))?.GetGenericArguments()[0];
        var parameter = parameterType == null ? null : Convert(argument, parameterType);
        if (command is IMvxAsyncCommand asyncCommand) await asyncCommand.ExecuteAsync(parameter);
        else command.Execute(parameter);
    }

    /// <summary>
    /// What a view does by itself with its view model, in its order: the favourites adapter's drag
    /// and delete, the name generator's gender chips, the theme store's button. False where the
    /// shown screen has no such part.
    /// </summary>
    private async Task<bool> RunViewPart(string name, string argument)
    {
        switch (name, _current)
        {
            case ("move", FavoritesAndroidViewModel page):
                // FavoriteRecyclerViewAdapter.OnItemMove
                var positions = argument.Split(' ').Select(x => int.Parse(x) - 1).ToArray();
                page.Favorites.Move(positions[0], positions[1]);
                await page.UpdateFavoritePosition();
                return true;
            case ("delete", FavoritesAndroidViewModel page):
                // FavoriteRecyclerViewAdapter.DeleteItem.OnClick, with its Undo snackbar.
                var item = page.Favorites[int.Parse(argument) - 1];
                var index = page.Favorites.IndexOf(item);
                page.Favorites.Remove(item);
                await page.UpdateFavoritePosition();
                page.SetAllTags();
                page.popupService.ShowSnackBar(null, $"Item deleted: '{item.Name}'", -2, "Undo", async () =>
                {
                    page.Favorites.Insert(index, item);
                    await page.UpdateFavoritePosition();
                    page.SetAllTags();
                    await page.Filter();
                });
                return true;
            case ("filter", NameGeneratorViewModel generator):
                // NameGeneratorActivity.Chip_CheckedChange: one gender at a time, then the list restarts.
                generator.IsMaleSelected = argument == "Male";
                generator.IsFemaleSelected = argument == "Female";
                generator.Results.Clear();
                generator.RestoreNames();
                generator.GenerateResults();
                return true;
            case ("select", ThemeViewModel theme):
                // ThemeActivity: the page, then its button.
                var selected = ShowThemePage(theme, int.Parse(argument) - 1);
                if (!selected.IsAvailable)
                {
                    var result = await theme.billingService.PurchaseItem(selected.ProductID);
                    theme.popupService.ShowToast(PurchaseToasts[result], true);
                    if (result == PurchaseResult.Purchased) selected.IsAvailable = true;
                    return true;
                }
                // ThemeActivity.SetTheme: stores it, closes the store and Main, and starts a new Main.
                SettingsService.SelectedTheme = selected.Theme;
                _current = null;
                lock (_screens) _screens.Skip(_screens.FindLastIndex(x => x is MainViewModel)).ToList().ForEach(Destroy);
                Open(Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(MainViewModel)), null), true);
                return true;
        }
        return false;
    }

    private static readonly Dictionary<PurchaseResult, string> PurchaseToasts = new()
    {
        [PurchaseResult.Purchased] = "Payment confirmed. Thank You.",
        [PurchaseResult.BillingUnavailable] = "Payments appear to be unavailable, please try again later.",
        [PurchaseResult.UserCancelled] = "The purchase has been cancelled.",
        [PurchaseResult.AppStoreUnavailable] = "Currently, the app store appears to be unavailable. Please try again later.",
        [PurchaseResult.PaymentNotAllowed] = "Payment does not appear to be enabled, please try again.",
        [PurchaseResult.PaymentInvalid] = "Your payment appears to be invalid, please try again.",
        [PurchaseResult.ServiceUnavailable] = "Connection error, please try again.",
        [PurchaseResult.GeneralError] = "Unknown error, please try again.",
    };

    /// <summary>ThemeActivity.PageChanged: the button shows unless the page is the theme in use.</summary>
    private static FantasyNameGenerator.Models.ThemeModel ShowThemePage(ThemeViewModel theme, int position)
    {
        var page = theme.Themes[position];
        theme.IsButtonVisible = SettingsService.SelectedTheme != page.Theme;
        Console.WriteLine($"[theme] {page.Title}: {(page.IsAvailable ? "SELECT THEME" : "PURCHASE THEME")}");
        return page;
    }

    /// <summary>Turns a typed value into the member's type; a number picks an item of the screen's lists.</summary>
    private object Convert(string value, Type type)
    {
        if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type == typeof(string)) return value;
        if (type == typeof(List<string>)) return value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        if (type.IsEnum) return Enum.Parse(type, value, true);
        if (type == typeof(Guid) && int.TryParse(value, out var index)) return Item(index, typeof(object)).GetType().GetProperty("Id").GetValue(Item(index, typeof(object)));
        if (type.IsPrimitive || type == typeof(Guid)) return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        return Item(int.Parse(value), type);
    }

    private object Item(int number, Type type)
        => Lists(_current).Select(list => list.Value.Cast<object>().ToList())
               .Where(items => items.Count >= number && type.IsInstanceOfType(items[number - 1]))
               .Select(items => items[number - 1]).FirstOrDefault()
           ?? throw new InvalidOperationException($"no item {number} here");

    private static IEnumerable<KeyValuePair<string, IEnumerable>> Lists(object viewModel)
        => Properties(viewModel).Where(p => p.GetValue(viewModel) is IEnumerable && p.PropertyType != typeof(string))
                                .Select(p => new KeyValuePair<string, IEnumerable>(p.Name, (IEnumerable)p.GetValue(viewModel)));

    private static IEnumerable<PropertyInfo> Properties(object viewModel)
        => viewModel.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.Name != "TAG"
                                                          && !typeof(Delegate).IsAssignableFrom(p.PropertyType)
                                                          && typeof(BaseViewModel).IsAssignableFrom(p.DeclaringType));

    private void Print()
    {
        var viewModel = _printed = _current;
        Console.WriteLine($"== {Describe(viewModel)}");
        var commands = new List<string>();
        foreach (var property in Properties(viewModel))
        {
            var value = property.GetValue(viewModel);
            if (value is IMvxCommand) { commands.Add(property.Name); continue; }
            if (value is IEnumerable items && value is not string)
            {
                var list = items.Cast<object>().ToList();
                Console.WriteLine($"  {property.Name}: {list.Count}");
                for (var i = 0; i < list.Count; i++)
                    Console.WriteLine($"    {i + 1}. {Describe(list[i])}");
                continue;
            }
            if (property.Name != "Title") Console.WriteLine($"  {property.Name} = {(value == null || value is string || value.GetType().IsValueType ? value : Describe(value))}");
        }
        var methods = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                               .Where(m => !m.IsSpecialName && m.GetBaseDefinition().DeclaringType == viewModel.GetType()).Select(m => m.Name).Distinct();
        Console.WriteLine($"  commands: {string.Join(", ", commands.Concat(methods))}");
    }

    /// <summary>A line for a screen or a list item: its name or title, then its icons, tags and set flags.</summary>
    private static string Describe(object item)
    {
        if (item is BaseViewModel viewModel)
        {
            var title = viewModel.Title;
            var category = viewModel.GetType().GetProperty("Category")?.GetValue(viewModel);
            return viewModel.GetType().Name + (category != null ? $" [{category}]" : "") + (title != null ? $" \"{title}\"" : "");
        }
        var properties = item.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
        var label = properties.FirstOrDefault(p => p.Name is "Name" or "Title")?.GetValue(item)?.ToString() ?? item.ToString();
        var details = properties.Where(p => p.PropertyType == typeof(string) && p.Name.EndsWith("Icon") && p.Name != "Icon").Select(p => p.GetValue(item))
                                .Concat(properties.Where(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(item)).Select(p => p.Name))
                                .Concat(item is FantasyNameGenerator.Models.FavoriteEntity favorite ? new[] { "tags: " + string.Join(", ", favorite.Tags) } : Array.Empty<string>());
        return string.Join("  ", details.Prepend(label));
    }
}
