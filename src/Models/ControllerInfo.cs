namespace AstroHybrid.App.Models;

/// <summary>
/// A game controller that is plugged in; Type is its kind in the words of the controller list.
/// </summary>
public class ControllerInfo
{
    public string Name { get; set; } = "";
    public string Type { get; set; } = "";
}
