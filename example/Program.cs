// The console host: does the Android head's part (003's Setup, presenter and views) on a machine
// without Android. It registers the platform services as console stand-ins, starts App, shows each
// screen that navigation presents, and turns typed lines into the calls a view makes.
using System.Collections;
using System.Reflection;
using Acr.UserDialogs;
using FantasyNameGenerator.Core;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Example;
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
        if (popups.IsWaiting) popups.Answer(line);
        else if (!await host.Run(line.Trim())) continue;
        await host.Settle();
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
    // The fragments that MainActivity hosts as tabs (their MvxTabLayoutPresentation in 003).
    private static readonly Type[] Tabs = { typeof(HomeViewModel), typeof(FavoritesViewModel), typeof(SettingsViewModel) };
    // The category pages that FavoritesFragment builds, in its order.
    private static readonly string[] FavoritePages = { "Ancient", "Fantasy", "Items", "Place", "Real", "Other" };

    private readonly PopupService _popups;
    private readonly List<IMvxViewModel> _screens = new();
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
        }
    }

    private void SwitchTo(IMvxViewModel viewModel)
    {
        _current = viewModel;
        viewModel.ViewAppeared();
        // ViewPagerItemFragment tells the favourites screen which category it shows.
        (viewModel as FavoritesAndroidViewModel)?.UpdateCategory();
    }

    private void Destroy(IMvxViewModel viewModel)
    {
        lock (_screens) _screens.Remove(viewModel);
        viewModel.ViewDestroy();
        if (_current == viewModel)
        {
            _current = null;
            var previous = _screens.LastOrDefault();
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
        if (_current != null && (print || _current != _printed)) Print();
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
                Console.WriteLine("<property> <value>: set it; screens: list the open screens; switch <n>: go to one; back: close this one; quit");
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

        var type = _current.GetType();
        var property = type.GetProperty(name);
        if (property != null && property.GetValue(_current) is IMvxCommand command)
        {
            var parameterType = command.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxCommand<>))?.GetGenericArguments()[0];
            var parameter = parameterType == null ? null : Convert(argument, parameterType);
            if (command is IMvxAsyncCommand asyncCommand) await asyncCommand.ExecuteAsync(parameter);
            else command.Execute(parameter);
        }
        else if (property != null && property.CanWrite)
        {
            property.SetValue(_current, Convert(argument, property.PropertyType));
        }
        else
        {
            var method = type.GetMethods().FirstOrDefault(m => m.Name == name && !m.IsSpecialName)
                         ?? throw new InvalidOperationException($"{type.Name} has no member {name}");
            var parameters = method.GetParameters();
            var arguments = parameters.Length == 1 ? new[] { argument } : argument?.Split(' ') ?? Array.Empty<string>();
            var result = method.Invoke(_current, parameters.Select((p, i) => Convert(i < arguments.Length ? arguments[i] : null, p.ParameterType)).ToArray());
            if (result is Task task) await task;
        }
        // A popup that waits for its answer stays the last thing shown.
        if (_current == _printed && !_popups.IsWaiting) await Settle(true);
        return !_popups.IsWaiting;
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
