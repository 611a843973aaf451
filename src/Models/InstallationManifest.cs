namespace AstroHybrid.App.Models;

/// <summary>
/// The versions of the runtime parts that a release package ships, written into the settings file
/// with it; the launcher only shows them.
/// </summary>
public class InstallationManifest
{
    public string? AnyPs5Version { get; set; }
    public string? KytyVersion { get; set; }
}
