/*
 * Checks that a chosen folder holds a usable game dump and reports the result as a GameInfo
 * instead of throwing. ValidateGameDumpAsync runs its checks in a fixed order and returns at the
 * first failure: the folder exists, eboot.bin exists and is at least MinEbootSize bytes, the title
 * ID matches, and the three required subfolders exist. ReadGameMetadata fills the metadata from
 * three sources written onto the same GameInfo in turn: GameSetup.ReadParam, then key=value lines
 * of param.sfx, then a prefix of the folder name. FormatBytes formats the size in the too-small
 * message.
 */
using System;
using System.IO;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.Services;

public class GameValidator
{
    /// <summary>
    /// Dumps whose eboot.bin is smaller than this are rejected as incomplete; FormatBytes shows the
    /// limit as 95.4 MB.
    /// </summary>
    private const long MinEbootSize = 100_000_000; // minimum expected eboot.bin size
    private const string ExpectedTitleId = "PPSA21567";
    /// <summary>
    /// A different version still passes validation, but a note is appended to its Version.
    /// </summary>
    private const string ExpectedVersion = "01.019.000";

    /// <summary>
    /// The returned GameInfo carries every outcome, including caught exceptions, through IsValid
    /// and ValidationError.
    /// </summary>
    public async System.Threading.Tasks.Task<GameInfo> ValidateGameDumpAsync(string gamePath)
    {
        // Path and timestamp are set before any check, so even a failed result records what was
        // checked and when.
        var result = new GameInfo
        {
            Path = gamePath,
            LastValidated = DateTime.Now
        };

        try
        {
            if (!Directory.Exists(gamePath))
            {
                result.IsValid = false;
                result.ValidationError = "Selected folder does not exist.";
                return result;
            }

            string ebootPath = Path.Combine(gamePath, "eboot.bin");
            if (!File.Exists(ebootPath))
            {
                result.IsValid = false;
                result.ValidationError = "eboot.bin not found in the selected folder. Please select the game dump root folder (containing eboot.bin).";
                return result;
            }

            result.EbootPath = ebootPath;
            var ebootInfo = new FileInfo(ebootPath);
            result.EbootSize = ebootInfo.Length;

            // The size is stored on the result before this test, so a rejected dump still reports
            // its eboot.bin size.
            if (ebootInfo.Length < MinEbootSize)
            {
                result.IsValid = false;
                result.ValidationError = $"eboot.bin is too small ({FormatBytes(ebootInfo.Length)}). Expected at least {FormatBytes(MinEbootSize)}. This may be an incomplete dump.";
                return result;
            }

            // Try reading game metadata
            ReadGameMetadata(gamePath, result);

            // An empty TitleId skips this test, so a dump with no readable metadata is not
            // rejected here; a different ID still passes if GameSetup.IsAstroBot accepts the
            // folder.
            if (!string.IsNullOrEmpty(result.TitleId) && result.TitleId != ExpectedTitleId && !GameSetup.IsAstroBot(gamePath))
            {
                result.IsValid = false;
                result.ValidationError = $"This dump ({result.TitleId}) does not appear to be Astro Bot (PPSA21567 or another region of the same game).";
                return result;
            }

            // Computed here but applied only after every directory check passes, so a failing dump
            // keeps its plain Version.
            bool untestedVersion = !string.IsNullOrEmpty(result.Version) && result.Version != ExpectedVersion;

            // Check for required directories
            string[] requiredDirs = { "sce_module", "sce_sys", "data" };
            // Folders are checked in array order, and the first missing one is the one reported.
            foreach (var dir in requiredDirs)
            {
                string dirPath = Path.Combine(gamePath, dir);
                if (!Directory.Exists(dirPath))
                {
                    result.IsValid = false;
                    result.ValidationError = $"Required directory '{dir}' not found in game dump.";
                    return result;
                }
            }

            result.IsValid = true;
            // Cleared explicitly so that a passing result never carries error text.
            result.ValidationError = null;
            if (untestedVersion)
            {
                result.Version += " (not tested; features this version does not support turn themselves off)";
            }
        }
        catch (Exception ex)
        {
            // Any exception during the checks becomes an invalid result carrying the exception
            // message, rather than propagating to the caller.
            result.IsValid = false;
            result.ValidationError = $"Validation error: {ex.Message}";
        }

        return result;
    }

    /// <summary>
    /// Turns any exception from GameSetup.ReadParam into a pair of empty strings, which
    /// ReadGameMetadata treats as no data.
    /// </summary>
    private static (string title, string version) TryReadParam(string gamePath)
    {
        try
        {
            return GameSetup.ReadParam(gamePath);
        }
        catch
        {
            return ("", "");
        }
    }

    /// <summary>
    /// Later sources overwrite earlier ones: param.sfx values replace what ReadParam gave, and the
    /// folder name is used only when neither produced a title ID. Any exception is swallowed, and
    /// fields set up to that point are kept.
    /// </summary>
    private void ReadGameMetadata(string gamePath, GameInfo gameInfo)
    {
        try
        {
            var (title, version) = TryReadParam(gamePath);
            // Empty values are skipped so they cannot blank fields that are already set.
            if (!string.IsNullOrEmpty(title)) gameInfo.TitleId = title;
            if (!string.IsNullOrEmpty(version)) gameInfo.Version = version;

            string paramSfxPath = Path.Combine(gamePath, "param.sfx");
            if (File.Exists(paramSfxPath))
            {
                string content = File.ReadAllText(paramSfxPath);
                ParseParamSfx(content, gameInfo);
            }

            // Fall back to a title id at the start of the folder name
            if (string.IsNullOrEmpty(gameInfo.TitleId))
            {
                string folderName = Path.GetFileName(gamePath);
                if (folderName.StartsWith("PPSA", StringComparison.OrdinalIgnoreCase))
                {
                    // Takes the first nine characters upper-cased; for example, a folder named
                    // ppsa12345-app gives PPSA12345.
                    gameInfo.TitleId = folderName.Substring(0, 9).ToUpperInvariant();
                }
            }
        }
        catch
        {
            // Ignore metadata reading errors
        }
    }

    /// <summary>
    /// Each non-empty line is split at its first '=' only, so a value may itself contain '='. Both
    /// sides are trimmed and keys match case-insensitively. Lines without '=' are ignored, and a
    /// later TITLE_ID or VERSION line overwrites an earlier one, even when its value is empty.
    /// </summary>
    private void ParseParamSfx(string content, GameInfo gameInfo)
    {
        var lines = content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var line in lines)
        {
            var parts = line.Split(new[] { '=' }, 2);
            if (parts.Length == 2)
            {
                var key = parts[0].Trim();
                var value = parts[1].Trim();
                
                if (key.Equals("TITLE_ID", StringComparison.OrdinalIgnoreCase))
                {
                    gameInfo.TitleId = value;
                }
                else if (key.Equals("VERSION", StringComparison.OrdinalIgnoreCase))
                {
                    gameInfo.Version = value;
                }
            }
        }
    }

    /// <summary>
    /// Divides by 1024 until the value is under 1024 or the TB unit is reached, then prints one
    /// decimal. For example, 1536 gives 1.5 KB, values of 1024 TB or more stay in TB, and negative
    /// input is shown in B.
    /// </summary>
    public static string FormatBytes(long bytes)
    {
        string[] sizes = { "B", "KB", "MB", "GB", "TB" };
        int order = 0;
        double size = bytes;
        while (size >= 1024 && order < sizes.Length - 1)
        {
            order++;
            size /= 1024;
        }
        return $"{size:F1} {sizes[order]}";
    }
}
