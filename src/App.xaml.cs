using System.Windows;

namespace AstroHybrid.App;

/// <summary>
/// The launcher's start: App.xaml opens the main window.
/// </summary>
public partial class App : Application
{
}
