// Stand-in for Xam.Plugins.Settings (Plugin.Settings, which NuGet does not serve here): a key/value store
// that keeps its values in a JSON file, for the value types that SettingsService reads and writes.
using System.Globalization;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        long GetValueOrDefault(string key, long defaultValue, string fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, long value, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static ISettings _current;

        /// <summary>The store in use; by default settings.json in the current folder.</summary>
        public static ISettings Current
        {
            get => _current ??= new SettingsImplementation("settings.json");
            set => _current = value;
        }
    }

    public class SettingsImplementation : ISettings
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _values;
        private readonly object _lock = new();

        /// <summary>
        /// fileName is ignored in this stub. The plugin uses it to pick a separate preference
        /// store.
        /// </summary>
        public SettingsImplementation(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key, defaultValue, bool.Parse);
        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Get(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public long GetValueOrDefault(string key, long defaultValue, string fileName = null) => Get(key, defaultValue, s => long.Parse(s, CultureInfo.InvariantCulture));
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, defaultValue, s => s);
        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null)
            => Get(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value.ToString());
        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, long value, string fileName = null) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value);
        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        private T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (_lock)
                return _values.TryGetValue(key, out var value) && value != null ? parse(value) : defaultValue;
        }

        private bool Set(string key, string value)
        {
            lock (_lock)
            {
                _values[key] = value;
                File.WriteAllText(_path, JsonSerializer.Serialize(_values));
            }
            return true;
        }
    }
}
