/*
 * Checks the launcher against a temporary folder holding one runtime executable. Launching before
 * any rebuild yields 1. After a successful rebuild from a valid dump, Lighting 0 yields 0, and
 * Lighting 1 throws FileNotFoundException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AstroHybrid.App.Models;
using AstroHybrid.App.Services;
using Xunit;

namespace AstroHybrid.Tests;

public class LauncherServiceTests : TestFolder
{
    [Fact]
    public async Task TheLightingChoosesTheRuntimeAndItsExitCodeIsReturned()
    {
        // Only the NonRT stand-in is in place, so Lighting 1 finds no runtime.
        string runDirectory = Directory.CreateDirectory(Path.Combine(Root, "Build", "RunHybrid")).FullName;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "RunHybrid", "AstroBot-NonRT.exe"), Path.Combine(runDirectory, "AstroBot-NonRT.exe"));
        var launcher = new LauncherService(Root);

        Assert.Equal(1, await launcher.LaunchGameAsync(new AppSettings { Lighting = 0 }));

        // The launcher is not recreated here, so the second launch sees whatever the rebuild left
        // under Root.
        Assert.True(await ManagerWithDump(MakeDump()).RebuildAsync());
        Assert.Equal(0, await launcher.LaunchGameAsync(new AppSettings { Lighting = 0 }));

        await Assert.ThrowsAsync<FileNotFoundException>(() => launcher.LaunchGameAsync(new AppSettings { Lighting = 1 }));
    }
}
