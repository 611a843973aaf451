/*
 * Round-trips settings through separate SettingsManager instances on the same folder, then
 * corrupts the settings file and expects Load to return defaults instead of throwing.
 */
using System.IO;
using AstroHybrid.App.Models;
using AstroHybrid.App.Services;
using Xunit;

namespace AstroHybrid.Tests;

public class SettingsManagerTests : TestFolder
{
    [Fact]
    public void SavedSettingsAreReadBackAndAMalformedFileGivesDefaults()
    {
        new SettingsManager(Root).Save(new AppSettings { Lighting = 1, Language = 3, Priority = "high", GameDumpPath = "dump" });

        var loaded = new SettingsManager(Root).Load();
        Assert.Equal((1, 3, "high", "dump"), (loaded.Lighting, loaded.Language, loaded.Priority, loaded.GameDumpPath));

        // Each step uses a new instance, so the expected defaults cannot come from the instance
        // that saved the earlier values.
        File.WriteAllText(new SettingsManager(Root).GetSettingsPath(), "{ not json");
        var defaults = new SettingsManager(Root).Load();
        Assert.Equal((0, -1, "abovenormal", null), (defaults.Lighting, defaults.Language, defaults.Priority, defaults.GameDumpPath));
    }
}
