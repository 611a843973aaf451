using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.Services;

/// <summary>
/// Builds the installation from the player's game dump, and moves, opens and removes it. What is
/// installed is kept in Build/installation.json, apart from the settings file, which the main view
/// model saves over any other writer. The default install folder is Build/Game.
/// </summary>
public class InstallationManager
{
    private readonly string _rootDirectory;
    private readonly string _statePath;

    public event Action<string>? StatusChanged;
    public event Action<int>? ProgressChanged;

    public InstallationManager(string rootDirectory)
    {
        _rootDirectory = rootDirectory;
        _statePath = Path.Combine(rootDirectory, "Build", "installation.json");
    }

    private string RunDirectory => Path.Combine(_rootDirectory, "Build", "RunHybrid");

    /// <summary>
    /// The installed game; with nothing installed, IsInstalled is false and the paths are null.
    /// </summary>
    public Task<InstallationState> GetInstallationStateAsync()
    {
        var state = ReadState();
        return Task.FromResult(state.IsInstalled ? state : new InstallationState());
    }

    /// <summary>
    /// Copies from the dump what is missing in the installation or differs from it.
    /// </summary>
    public Task<bool> RepairAsync() => BuildAsync(rebuild: false);

    /// <summary>
    /// Empties the install folder and copies the whole dump again.
    /// </summary>
    public Task<bool> RebuildAsync() => BuildAsync(rebuild: true);

    public async Task ChangeInstallLocationAsync(string newPath)
    {
        var state = ReadState();
        string from = InstallPath(state);
        string to = Path.Combine(newPath, "Game");
        if (state.IsInstalled && Directory.Exists(from))
        {
            StatusChanged?.Invoke($"Moving the installation to {to}...");
            // A rename within one drive; across drives the files are copied, then the old folder
            // removed.
            if (string.Equals(Path.GetPathRoot(Path.GetFullPath(from)), Path.GetPathRoot(Path.GetFullPath(to)), StringComparison.OrdinalIgnoreCase))
            {
                Directory.Move(from, to);
            }
            else
            {
                await CopyTreeAsync(from, to, onlyChanged: false);
                Directory.Delete(from, true);
            }
        }
        // With nothing installed, the new location is kept for the next build.
        state.InstallPath = to;
        WriteState(state);
    }

    public void OpenInstallFolder() => OpenFolder(InstallPath(ReadState()));

    public void OpenLogFolder() => OpenFolder(Path.Combine(_rootDirectory, "Build", "Logs"));

    /// <summary>
    /// Removes the installation, its state and features, and the settings file when asked. The game
    /// dump is never touched.
    /// </summary>
    public async Task UninstallAsync(bool deleteSettings)
    {
        string installPath = InstallPath(ReadState());
        if (Directory.Exists(installPath))
        {
            StatusChanged?.Invoke("Removing the installation...");
            await Task.Run(() => Directory.Delete(installPath, true));
        }
        File.Delete(_statePath);
        File.Delete(Path.Combine(RunDirectory, GameFeatures.FileName));
        if (deleteSettings)
            File.Delete(new SettingsManager(_rootDirectory).GetSettingsPath());
    }

    private async Task<bool> BuildAsync(bool rebuild)
    {
        // A new SettingsManager reads the file that the view model has just saved, not a cached copy.
        string? dumpPath = new SettingsManager(_rootDirectory).Load().GameDumpPath;
        if (string.IsNullOrEmpty(dumpPath))
        {
            StatusChanged?.Invoke("No game dump selected.");
            return false;
        }

        var game = await new GameValidator().ValidateGameDumpAsync(dumpPath);
        if (!game.IsValid)
        {
            StatusChanged?.Invoke(game.ValidationError ?? "The game dump is not valid.");
            return false;
        }

        var state = ReadState();
        string installPath = InstallPath(state);
        if (rebuild && Directory.Exists(installPath))
        {
            StatusChanged?.Invoke("Removing the old installation...");
            await Task.Run(() => Directory.Delete(installPath, true));
        }
        await CopyTreeAsync(dumpPath, installPath, onlyChanged: !rebuild);

        new GameFeatures { IntelConversion = GameSetup.NeedsIntelConversion() }.Save(RunDirectory);
        WriteState(new InstallationState
        {
            InstallPath = installPath,
            GameDumpPath = dumpPath,
            GameVersion = game.Version,
            GameTitleId = game.TitleId,
            InstalledAt = DateTime.Now,
            InstallSizeBytes = Directory.GetFiles(installPath, "*", SearchOption.AllDirectories).Sum(file => new FileInfo(file).Length),
            IsInstalled = true
        });
        StatusChanged?.Invoke("Installation ready.");
        return true;
    }

    /// <summary>
    /// Copies every folder and file of source into target, raising the progress in percent of the
    /// bytes. With onlyChanged, a file of the same size and time in target is kept.
    /// </summary>
    private async Task CopyTreeAsync(string source, string target, bool onlyChanged)
    {
        Directory.CreateDirectory(target);
        foreach (var folder in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(Path.Combine(target, Path.GetRelativePath(source, folder)));

        var files = Directory.GetFiles(source, "*", SearchOption.AllDirectories).Select(file => new FileInfo(file)).ToList();
        long total = files.Sum(file => file.Length), done = 0;
        foreach (var file in files)
        {
            string name = Path.GetRelativePath(source, file.FullName);
            var copy = new FileInfo(Path.Combine(target, name));
            if (!onlyChanged || !copy.Exists || copy.Length != file.Length || copy.LastWriteTimeUtc != file.LastWriteTimeUtc)
            {
                StatusChanged?.Invoke($"Copying {name}...");
                await Task.Run(() => file.CopyTo(copy.FullName, true));
            }
            done += file.Length;
            ProgressChanged?.Invoke(total > 0 ? (int)(done * 100 / total) : 100);
        }
    }

    private string InstallPath(InstallationState state) => state.InstallPath ?? Path.Combine(_rootDirectory, "Build", "Game");

    private InstallationState ReadState()
    {
        // Like the settings, a missing or unreadable state file counts as nothing installed.
        try
        {
            return JsonSerializer.Deserialize<InstallationState>(File.ReadAllText(_statePath)) ?? new InstallationState();
        }
        catch
        {
            return new InstallationState();
        }
    }

    private void WriteState(InstallationState state)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_statePath)!);
        File.WriteAllText(_statePath, JsonSerializer.Serialize(state, new JsonSerializerOptions { WriteIndented = true }));
    }

    private static void OpenFolder(string folder)
    {
        Directory.CreateDirectory(folder);
        Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
    }
}
