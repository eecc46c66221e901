// Console stand-ins for the platform services that the Android head registers (its Services/:
// DatabaseService, HelperService, PopupService), used by the console host in Program.cs.
using System.Net.NetworkInformation;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using SQLite;

namespace FantasyNameGenerator.Example;

/// <summary>The app's SQLite file in the data folder, as the Android head's DatabaseService keeps it in the app's files.</summary>
public class DatabaseService : IDatabaseService
{
    private readonly string _path;
    private SQLiteAsyncConnection _connection;

    public DatabaseService(string folder) => _path = Path.Combine(folder, "fantasynamegenerator.sqlite");

    /// <summary>
    /// Opened on first use. The true is sqlite-net's storeDateTimeAsTicks flag.
    /// </summary>
    public SQLiteAsyncConnection Connection => _connection ??= new SQLiteAsyncConnection(_path, true);
}

/// <summary>Console stand-in for the Android head's HelperService: prints what the phone would open.</summary>
public class HelperService : IHelperService
{
    /// <summary>
    /// Three parts, e.g. 1.2.3 from assembly version 1.2.3.0.
    /// </summary>
    public string VersionName => typeof(HelperService).Assembly.GetName().Version.ToString(3);

    /// <summary>
    /// True when any network interface is up; it does not test for an internet connection.
    /// </summary>
    public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

    public void ShowMarket() => Console.WriteLine("[store] the app's page in the store would open");

    public void SendMail(string email, string subject) => Console.WriteLine($"[mail] to {email}: {subject}");

    public bool CopyText(string text)
    {
        Console.WriteLine($"[clipboard] {text}");
        return true;
    }
}

/// <summary>
/// Console stand-in for the Android head's PopupService: prints toasts and popups; a popup takes its answer
/// from the next typed line (Answer).
/// </summary>
public class PopupService : IPopupService
{
    private Action<string> _pending;

    public string InputText_1 { get; set; } = "";
    public string InputText_2 { get; set; } = "";

    public bool IsWaiting => _pending != null;

    /// <summary>Gives the typed line to the popup that waits for it.</summary>
    public void Answer(string line)
    {
        // Takes the waiting action and clears it in one step, so a popup gets only one answer,
        // while one that the action opens stays waiting.
        var pending = Interlocked.Exchange(ref _pending, null);
        pending?.Invoke(line.Trim());
    }

    public void ShowToast(string message, bool isLongToastLength = false) => Console.WriteLine($"[toast] {message}");

    public void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", Action action = null)
    {
        Console.WriteLine($"[snackbar] {message}" + (action != null ? $"  1 = {actionText}, anything else closes it" : ""));
        // Without an action, an earlier waiting popup keeps waiting.
        if (action != null) _pending = answer => { if (answer == "1") action(); };
    }

    public void DismissSnackBar() { }

    public void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText = null, Action secondButtonAction = null, bool isCancelable = true)
    {
        var second = !string.IsNullOrEmpty(secondButtonText) && secondButtonAction != null;
        Console.WriteLine($"[popup] {title}: {content}");
        Console.WriteLine($"        1 = {firstButtonText}" + (second ? $", 2 = {secondButtonText}" : "") + (isCancelable ? ", anything else closes it" : ""));
        _pending = answer =>
        {
            // Button 2 counts only when both its text and its action were given. Any other answer
            // closes even a popup that is not cancelable; isCancelable only changes the hint.
            if (answer == "1") firstButtonAction?.Invoke();
            else if (answer == "2" && second) secondButtonAction();
        };
    }

    public void ShowCheckBoxPopup(string title, List<CheckBoxModel> items, Action actionSave, Action actionCancel)
    {
        Console.WriteLine($"[popup] {title}: type the numbers to tick (e.g. 1 2), or cancel");
        for (var i = 0; i < items.Count; i++)
            Console.WriteLine($"        {i + 1}. [{(items[i].IsChecked ? "x" : " ")}] {items[i].Name}");
        _pending = answer =>
        {
            if (answer == "cancel") { actionCancel?.Invoke(); return; }
            var ticked = Numbers(answer);
            // Items not typed are unticked. "1 3" ticks the first and third; numbers out of range
            // are ignored.
            for (var i = 0; i < items.Count; i++) items[i].IsChecked = ticked.Contains(i + 1);
            actionSave?.Invoke();
        };
    }

    public void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel)
    {
        Console.WriteLine($"[popup] {title}: type the number to choose, or cancel");
        for (var i = 0; i < items.Count; i++)
            Console.WriteLine($"        {i + 1}. ({(items[i].IsSelected ? "o" : " ")}) {items[i].Name}");
        _pending = answer =>
        {
            if (answer == "cancel") { actionCancel?.Invoke(); return; }
            var chosen = Numbers(answer);
            // Items not typed are deselected; "2" selects only the second.
            for (var i = 0; i < items.Count; i++) items[i].IsSelected = chosen.Contains(i + 1);
            actionSave?.Invoke();
        };
    }

    public void ShowInputPopup(string title, string hint, Action buttonAction, InputType inputType, string inputText = "")
    {
        Console.WriteLine($"[popup] {title}: type the {hint} ({inputType}){(string.IsNullOrEmpty(inputText) ? "" : $", now '{inputText}'")}");
        _pending = answer =>
        {
            // The answer replaces the text even when empty; inputText is only shown, never kept.
            InputText_1 = answer;
            buttonAction?.Invoke();
        };
    }

    public void ShowInputPopup2(string title, string firstHint, string secondHint, Action buttonAction, InputType firstInputType, InputType secondInputType, string firstInputText = "", string secondInputText = "")
    {
        Console.WriteLine($"[popup] {title}: type the {firstHint} and the {secondHint}, separated by |");
        _pending = answer =>
        {
            // "a | b" gives "a" and "b". Without a bar the second is empty, and parts after a
            // second bar are dropped.
            var parts = answer.Split('|');
            InputText_1 = parts[0].Trim();
            InputText_2 = parts.Length > 1 ? parts[1].Trim() : "";
            buttonAction?.Invoke();
        };
    }

    private static HashSet<int> Numbers(string answer)
        => answer.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => int.TryParse(x, out var n) ? n : 0).ToHashSet();
}
