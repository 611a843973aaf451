using System;

namespace AstroHybrid.App.Models;

/// <summary>
/// What is installed and where; InstallationManager keeps it in its own file under Build/.
/// </summary>
public class InstallationState
{
    public string? InstallPath { get; set; }
    public string? GameDumpPath { get; set; }
    public string? GameVersion { get; set; }
    public string? GameTitleId { get; set; }
    public DateTime? InstalledAt { get; set; }
    public long InstallSizeBytes { get; set; }
    public bool IsInstalled { get; set; }
}
