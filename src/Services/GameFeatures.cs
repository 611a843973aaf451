using System.IO;
using System.Text.Json;

namespace AstroHybrid.App.Services;

/// <summary>
/// What the installed game was built with, kept in the features file beside the game runtime in
/// Build/RunHybrid; the installation writes it.
/// </summary>
public class GameFeatures
{
    public const string FileName = "game-features.json";

    public bool IntelConversion { get; set; }

    /// <summary>
    /// The features of the installed game, or null when no features file is there.
    /// </summary>
    public static GameFeatures? Load(string runDirectory)
    {
        string path = Path.Combine(runDirectory, FileName);
        return File.Exists(path) ? JsonSerializer.Deserialize<GameFeatures>(File.ReadAllText(path)) : null;
    }

    public void Save(string runDirectory)
    {
        Directory.CreateDirectory(runDirectory);
        File.WriteAllText(Path.Combine(runDirectory, FileName), JsonSerializer.Serialize(this));
    }
}
