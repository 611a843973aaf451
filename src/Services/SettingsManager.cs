/*
 * Keeps AppSettings as indented JSON in Build/astrohybrid-settings.json under the given root, with
 * one in-memory copy shared by Load and Save. The first Load reads the file. A missing, unreadable
 * or malformed file, or one that deserialises to null, gives default AppSettings. After that, the
 * same cached object is returned without reading the file again.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.Services;

public class SettingsManager
{
    private readonly string _settingsPath;
    private readonly JsonSerializerOptions _jsonOptions;
    private AppSettings? _cachedSettings;

    public SettingsManager(string rootDirectory)
    {
        _settingsPath = Path.Combine(rootDirectory, "Build", "astrohybrid-settings.json");
        _jsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true
        };
    }

    public AppSettings Load()
    {
        // Callers receive the same instance each time, so edits made to it are seen by every
        // holder before Save is called.
        if (_cachedSettings != null)
            return _cachedSettings;

        if (File.Exists(_settingsPath))
        {
            try
            {
                string json = File.ReadAllText(_settingsPath);
                _cachedSettings = JsonSerializer.Deserialize<AppSettings>(json, _jsonOptions) ?? new AppSettings();
                return _cachedSettings;
            }
            catch
            {
                _cachedSettings = new AppSettings();
                return _cachedSettings;
            }
        }

        _cachedSettings = new AppSettings();
        return _cachedSettings;
    }

    public void Save(AppSettings settings)
    {
        // The cache is updated before writing, so even if the write fails, Load returns the new
        // object.
        _cachedSettings = settings;
        string? directory = Path.GetDirectoryName(_settingsPath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        string json = JsonSerializer.Serialize(settings, _jsonOptions);
        File.WriteAllText(_settingsPath, json);
    }

    public string GetSettingsPath() => _settingsPath;
}
