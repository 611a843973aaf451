using AstroHybrid.App.Models;
using AstroHybrid.App.Services;
using Xunit;

namespace AstroHybrid.Tests;

public class DetectionTests
{
    [Theory]
    [InlineData("NVIDIA GeForce RTX 2060", 20, true, false)]
    [InlineData("NVIDIA GeForce RTX 4070 Laptop GPU", 40, true, true)]
    [InlineData("NVIDIA GeForce GTX 1080", 0, false, false)]
    public void TheRtxSeriesDecidesTheNvidiaFeatures(string gpuName, int series, bool dlss, bool frameGeneration)
    {
        var info = new HardwareInfo { GpuName = gpuName };
        Assert.Equal((series, dlss, dlss, frameGeneration), (info.RtxSeries, info.SupportsDlss, info.SupportsReflex, info.SupportsFrameGeneration));
    }

    [Theory]
    [InlineData(@"HID\VID_054C&PID_0CE6&MI_03\7&1F2&0&0000", "PlayStation (DualSense, DualShock 4)")]
    [InlineData(@"HID\VID_045E&PID_0B12&IG_00\3&2F&0&0000", "Xbox")]
    [InlineData(@"HID\{00001124-0000-1000-8000-00805F9B34FB}_VID&0002057E_PID&2009\9&3A&0&0000", "Switch Pro (and compatible pads)")]
    [InlineData(@"HID\VID_2DC8&PID_6101\1&2&0&0000", "Other / generic")]
    public void TheUsbVendorDecidesTheControllerType(string deviceId, string type)
    {
        Assert.Equal(type, ControllerDetector.TypeOf(deviceId));
    }
}
