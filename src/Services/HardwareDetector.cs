using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.Services;

/// <summary>
/// Reads the processor, graphics card, memory and screen through WMI (Windows only).
/// </summary>
public class HardwareDetector
{
    public HardwareInfo DetectHardware()
    {
        var info = new HardwareInfo();
        foreach (var cpu in Query("SELECT Name FROM Win32_Processor"))
            info.CpuName = cpu["Name"]?.ToString()?.Trim() ?? "";
        foreach (var system in Query("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
            info.RamGb = (int)Math.Round(Convert.ToDouble(system["TotalPhysicalMemory"]) / (1024.0 * 1024 * 1024));
        foreach (var gpu in Query("SELECT Name, CurrentHorizontalResolution, CurrentVerticalResolution, CurrentRefreshRate FROM Win32_VideoController"))
        {
            // An NVIDIA card is named over a built-in one; the screen is read from the card that
            // drives it.
            string name = gpu["Name"]?.ToString() ?? "";
            if (info.GpuName == "" || name.Contains("NVIDIA", StringComparison.OrdinalIgnoreCase))
                info.GpuName = name;
            if (gpu["CurrentHorizontalResolution"] is uint width && width > 0)
            {
                info.ScreenWidth = (int)width;
                info.ScreenHeight = Convert.ToInt32(gpu["CurrentVerticalResolution"]);
                info.RefreshRate = Convert.ToInt32(gpu["CurrentRefreshRate"]);
            }
        }
        return info;
    }

    private static List<ManagementBaseObject> Query(string wql)
    {
        using var searcher = new ManagementObjectSearcher(wql);
        return searcher.Get().Cast<ManagementBaseObject>().ToList();
    }
}
