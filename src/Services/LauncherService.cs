using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.Services;

/// <summary>
/// Starts the game runtime in Build/RunHybrid on the installed game. The runtime reads the rest of
/// its settings from the saved settings file.
/// </summary>
public class LauncherService
{
    private readonly string _rootDirectory;

    public LauncherService(string rootDirectory)
    {
        _rootDirectory = rootDirectory;
    }

    /// <summary>
    /// Runs AstroBot-NonRT.exe for the faster lighting (Lighting 0), else AstroBot.exe, at the
    /// process priority of the settings, and returns its exit code once the game closes.
    /// </summary>
    public async Task<int> LaunchGameAsync(AppSettings settings)
    {
        string runDirectory = Path.Combine(_rootDirectory, "Build", "RunHybrid");
        string runtime = Path.Combine(runDirectory, settings.Lighting == 0 ? "AstroBot-NonRT.exe" : "AstroBot.exe");
        if (!File.Exists(runtime))
            throw new FileNotFoundException($"The game runtime {runtime} was not found.", runtime);

        var installation = await new InstallationManager(_rootDirectory).GetInstallationStateAsync();
        var startInfo = new ProcessStartInfo(runtime) { WorkingDirectory = runDirectory, UseShellExecute = false };
        startInfo.ArgumentList.Add(installation.InstallPath ?? "");

        using var process = Process.Start(startInfo)!;
        try
        {
            process.PriorityClass = settings.Priority switch
            {
                "high" => ProcessPriorityClass.High,
                "abovenormal" => ProcessPriorityClass.AboveNormal,
                _ => ProcessPriorityClass.Normal
            };
        }
        catch (InvalidOperationException)
        {
            // The runtime has already exited; its exit code is read below.
        }
        await process.WaitForExitAsync();
        return process.ExitCode;
    }
}
