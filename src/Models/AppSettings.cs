namespace AstroHybrid.App.Models;

/// <summary>
/// Everything the launcher saves in Build/astrohybrid-settings.json; the game runtime reads the
/// same file. Each index is a position in the matching label list of the screens, and the defaults
/// are the entries those lists mark as recommended or default.
/// </summary>
public class AppSettings
{
    public int Lighting { get; set; } = 0;
    public int Language { get; set; } = -1;
    public int Speed { get; set; } = 5;
    public bool HangWatchdog { get; set; } = false;
    public bool ShaderCache { get; set; } = true;
    public bool DrawPrepTuning { get; set; } = true;
    public string Priority { get; set; } = "abovenormal";
    public int CpPriority { get; set; } = 2;
    public bool MotionControls { get; set; } = true;
    public bool TriggerState { get; set; } = true;
    public int Controller { get; set; } = 0;
    public int Rumble { get; set; } = 2;
    public bool SwitchBoost { get; set; } = false;
    public int Size { get; set; } = 2;
    public bool Fullscreen { get; set; } = true;
    public bool VSync { get; set; } = false;
    public int Fps { get; set; } = 0;
    public int Upscale { get; set; } = 0;
    public int FrameGenMode { get; set; } = 0;
    public int FrameGenTarget { get; set; } = 2;
    public bool LowLatency { get; set; } = false;
    public int Overlay { get; set; } = 0;
    public string? GameDumpPath { get; set; }
    public bool FirstRunComplete { get; set; } = false;
    public bool ApplyBestOnStart { get; set; } = true;
    public InstallationManifest? InstallationManifest { get; set; }
}
