using System;

namespace AstroHybrid.App.Models;

/// <summary>
/// The result of checking a game dump folder.
/// </summary>
public class GameInfo
{
    public string Path { get; set; } = "";
    public DateTime LastValidated { get; set; }
    public bool IsValid { get; set; }
    public string? ValidationError { get; set; }
    public string? EbootPath { get; set; }
    public long EbootSize { get; set; }
    public string? TitleId { get; set; }
    public string? Version { get; set; }
}
