using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.Services;

/// <summary>
/// Lists the game controllers plugged in, through WMI (Windows only).
/// </summary>
public class ControllerDetector
{
    public IEnumerable<ControllerInfo> DetectControllers()
    {
        using var searcher = new ManagementObjectSearcher(
            "SELECT Name, DeviceID FROM Win32_PnPEntity WHERE PNPClass = 'HIDClass' AND Name LIKE '%game controller%'");
        return searcher.Get().Cast<ManagementBaseObject>()
            .Select(device => new ControllerInfo
            {
                Name = device["Name"]?.ToString() ?? "",
                Type = TypeOf(device["DeviceID"]?.ToString() ?? "")
            })
            .ToList();
    }

    /// <summary>
    /// The kind of controller, in the words of the controller list, from the USB vendor id in its
    /// device id: HID\VID_054C&amp;PID_0CE6 over USB, or _VID&amp;0002054C_ over Bluetooth.
    /// </summary>
    public static string TypeOf(string deviceId)
    {
        var vendor = Regex.Match(deviceId, @"VID(?:_|&000[12])([0-9A-F]{4})", RegexOptions.IgnoreCase).Groups[1].Value.ToUpperInvariant();
        return vendor switch
        {
            "054C" => "PlayStation (DualSense, DualShock 4)",
            "045E" => "Xbox",
            "057E" => "Switch Pro (and compatible pads)",
            _ => "Other / generic"
        };
    }
}
