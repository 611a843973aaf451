using System;
using System.IO;
using AstroHybrid.App.Models;
using AstroHybrid.App.Services;

namespace AstroHybrid.Tests;

/// <summary>
/// A launcher folder of its own for each test, removed after it, and a game dump in it.
/// </summary>
public abstract class TestFolder : IDisposable
{
    protected readonly string Root = Directory.CreateTempSubdirectory("astrohybrid-").FullName;

    public void Dispose() => Directory.Delete(Root, true);

    /// <summary>
    /// A dump that passes validation: a sparse 100 MB eboot.bin, the required folders and a
    /// param.json of the game.
    /// </summary>
    protected string MakeDump()
    {
        string dump = Path.Combine(Root, "Dump");
        foreach (var folder in new[] { "sce_module", "sce_sys", "data" })
            Directory.CreateDirectory(Path.Combine(dump, folder));
        using (var eboot = File.Create(Path.Combine(dump, "eboot.bin")))
            eboot.SetLength(100_000_000);
        WriteParam(dump, "PPSA21567", "ASTRO BOT");
        File.WriteAllText(Path.Combine(dump, "data", "level.dat"), "level");
        return dump;
    }

    protected static void WriteParam(string dump, string titleId, string titleName) =>
        File.WriteAllText(Path.Combine(dump, "sce_sys", "param.json"),
            $$"""{ "titleId": "{{titleId}}", "contentVersion": "01.019.000", "localizedParameters": { "en-US": { "titleName": "{{titleName}}" } } }""");

    /// <summary>
    /// An installation manager whose settings file names the dump, as the view model saves it
    /// before a repair or rebuild.
    /// </summary>
    protected InstallationManager ManagerWithDump(string dump)
    {
        new SettingsManager(Root).Save(new AppSettings { GameDumpPath = dump });
        return new InstallationManager(Root);
    }
}
