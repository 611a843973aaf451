using System.Text.RegularExpressions;

namespace AstroHybrid.App.Models;

/// <summary>
/// The parts of this PC that the best settings depend on. The NVIDIA features follow from the RTX
/// series in the graphics card's name.
/// </summary>
public class HardwareInfo
{
    public string CpuName { get; set; } = "";
    public string GpuName { get; set; } = "";
    public int RamGb { get; set; }
    public int ScreenWidth { get; set; }
    public int ScreenHeight { get; set; }
    public int RefreshRate { get; set; }

    /// <summary>
    /// 20 for an RTX 20xx card, 40 for an RTX 40xx card, and so on; 0 for any other card.
    /// </summary>
    public int RtxSeries
    {
        get
        {
            var match = Regex.Match(GpuName, @"RTX\s*(\d{2})\d{2}\b", RegexOptions.IgnoreCase);
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }
    }

    public bool SupportsDlss => RtxSeries >= 20;
    public bool SupportsReflex => RtxSeries >= 20;
    public bool SupportsFrameGeneration => RtxSeries >= 40;
}
