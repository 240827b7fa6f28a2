// Stands in for the phone's app storage: MAUI Essentials' Preferences and FileSystem, kept in files
// under the device folder (they throw on plain net10.0, so these are set in their place).
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace FarmManagement.Device;

public sealed class Storage : IPreferences, IFileSystem
{
    readonly string preferencesFile;
    readonly object gate = new();

    public Storage(string folder)
    {
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(folder, "files")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;
        preferencesFile = Path.Combine(folder, "preferences.json");
    }

    // Puts this in place through the internal setters Essentials keeps for its platforms.
    public void Install()
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        typeof(Preferences).GetMethod("SetDefault", flags)!.Invoke(null, [this]);
        typeof(FileSystem).GetMethod("SetCurrent", flags)!.Invoke(null, [this]);
        typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Share).GetMethod("SetDefault", flags)!.Invoke(null, [new Sharing()]);
    }

    public string AppDataDirectory { get; }
    public string CacheDirectory { get; }

    // App package files are those copied beside the program.
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

    // Preferences: { sharedName: { key: JSON value } }
    Dictionary<string, Dictionary<string, string>> Load() => File.Exists(preferencesFile)
        ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(preferencesFile))
        : new();

    void Change(string sharedName, Action<Dictionary<string, string>> change)
    {
        lock (gate)
        {
            var all = Load();
            var name = sharedName ?? "";
            if (!all.TryGetValue(name, out var values)) all[name] = values = new();
            change(values);
            File.WriteAllText(preferencesFile, JsonSerializer.Serialize(all));
        }
    }

    Dictionary<string, string> Values(string sharedName)
    {
        lock (gate) return Load().GetValueOrDefault(sharedName ?? "") ?? new();
    }

    public bool ContainsKey(string key, string sharedName = null) => Values(sharedName).ContainsKey(key);

    public void Remove(string key, string sharedName = null) => Change(sharedName, v => v.Remove(key));

    public void Clear(string sharedName = null) => Change(sharedName, v => v.Clear());

    /// <summary>
    /// Any value that System.Text.Json can write is kept, unlike MAUI's Preferences, which take
    /// only a few plain types and throw NotSupportedException for the rest.
    /// </summary>
    public void Set<T>(string key, T value, string sharedName = null) =>
        Change(sharedName, v => { if (value == null) v.Remove(key); else v[key] = JsonSerializer.Serialize(value); });

    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        Values(sharedName).TryGetValue(key, out var json) ? JsonSerializer.Deserialize<T>(json) : defaultValue;
}
