using System.IO;
using System.Threading.Tasks;
using AstroHybrid.App.Services;
using Xunit;

namespace AstroHybrid.Tests;

public class InstallationManagerTests : TestFolder
{
    [Fact]
    public async Task RebuildInstallsTheDumpAndRepairRestoresADeletedFile()
    {
        var manager = ManagerWithDump(MakeDump());
        int progress = 0;
        manager.ProgressChanged += percent => progress = percent;

        Assert.True(await manager.RebuildAsync());
        var state = await manager.GetInstallationStateAsync();
        Assert.True(state.IsInstalled);
        Assert.Equal(("PPSA21567", "01.019.000"), (state.GameTitleId, state.GameVersion));
        long paramSize = new FileInfo(Path.Combine(state.InstallPath!, "sce_sys", "param.json")).Length;
        Assert.Equal(100_000_000 + paramSize + "level".Length, state.InstallSizeBytes);
        Assert.Equal(100, progress);
        Assert.NotNull(GameFeatures.Load(Path.Combine(Root, "Build", "RunHybrid")));

        string level = Path.Combine(state.InstallPath!, "data", "level.dat");
        File.Delete(level);
        Assert.True(await manager.RepairAsync());
        Assert.Equal("level", File.ReadAllText(level));
    }

    [Fact]
    public async Task AnInvalidDumpBuildsNothingAndSaysWhy()
    {
        var manager = ManagerWithDump(Path.Combine(Root, "missing"));
        string? status = null;
        manager.StatusChanged += message => status = message;

        Assert.False(await manager.RepairAsync());
        Assert.Equal("Selected folder does not exist.", status);
        Assert.False((await manager.GetInstallationStateAsync()).IsInstalled);
    }

    [Fact]
    public async Task ALocationChosenBeforeTheBuildIsUsedAndTheInstallationMovesLater()
    {
        var manager = ManagerWithDump(MakeDump());
        string first = Directory.CreateDirectory(Path.Combine(Root, "First")).FullName;
        string second = Directory.CreateDirectory(Path.Combine(Root, "Second")).FullName;

        await manager.ChangeInstallLocationAsync(first);
        Assert.True(await manager.RebuildAsync());
        Assert.Equal(Path.Combine(first, "Game"), (await manager.GetInstallationStateAsync()).InstallPath);

        await manager.ChangeInstallLocationAsync(second);
        var state = await manager.GetInstallationStateAsync();
        Assert.True(state.IsInstalled);
        Assert.Equal(Path.Combine(second, "Game"), state.InstallPath);
        Assert.True(File.Exists(Path.Combine(second, "Game", "eboot.bin")));
        Assert.False(Directory.Exists(Path.Combine(first, "Game")));
    }

    [Fact]
    public async Task UninstallRemovesTheInstallationAndSettingsButKeepsTheDump()
    {
        string dump = MakeDump();
        var manager = ManagerWithDump(dump);
        Assert.True(await manager.RebuildAsync());
        string installPath = (await manager.GetInstallationStateAsync()).InstallPath!;

        await manager.UninstallAsync(deleteSettings: true);

        Assert.False((await manager.GetInstallationStateAsync()).IsInstalled);
        Assert.False(Directory.Exists(installPath));
        Assert.False(File.Exists(new SettingsManager(Root).GetSettingsPath()));
        Assert.Null(GameFeatures.Load(Path.Combine(Root, "Build", "RunHybrid")));
        Assert.True(File.Exists(Path.Combine(dump, "eboot.bin")));
    }
}
