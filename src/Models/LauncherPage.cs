namespace AstroHybrid.App.Models;

/// <summary>
/// The pages of the main window, one per page view model.
/// </summary>
public enum LauncherPage
{
    Home,
    GraphicsSettings,
    ControllerSettings,
    AdvancedSettings,
    Installation
}
