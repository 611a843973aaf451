using System.IO;
using System.Threading.Tasks;
using AstroHybrid.App.Services;
using Xunit;

namespace AstroHybrid.Tests;

public class GameValidatorTests : TestFolder
{
    [Fact]
    public async Task AValidDumpPassesAndAnotherRegionOfTheGameToo()
    {
        var validator = new GameValidator();
        string dump = MakeDump();

        var game = await validator.ValidateGameDumpAsync(dump);
        Assert.True(game.IsValid, game.ValidationError);
        Assert.Equal(("PPSA21567", "01.019.000"), (game.TitleId, game.Version));

        WriteParam(dump, "PPSA21568", "Astro Bot");
        Assert.True((await validator.ValidateGameDumpAsync(dump)).IsValid);
    }

    [Fact]
    public async Task EachFaultIsRejectedInTheOrderOfTheChecks()
    {
        var validator = new GameValidator();
        string dump = MakeDump();
        async Task<string?> Error(string path) => (await validator.ValidateGameDumpAsync(path)).ValidationError;

        Directory.Delete(Path.Combine(dump, "data"), true);
        Assert.Contains("'data' not found", await Error(dump));

        WriteParam(dump, "PPSA00001", "Another Game");
        Assert.Contains("(PPSA00001) does not appear", await Error(dump));

        using (var eboot = File.OpenWrite(Path.Combine(dump, "eboot.bin")))
            eboot.SetLength(1000);
        Assert.Contains("too small", await Error(dump));

        File.Delete(Path.Combine(dump, "eboot.bin"));
        Assert.Contains("eboot.bin not found", await Error(dump));

        Assert.Contains("does not exist", await Error(Path.Combine(dump, "missing")));
    }
}
