using System.Windows;
using System.Windows.Controls;
using AstroHybrid.App.ViewModels;

namespace AstroHybrid.App.Views;

public partial class ControllerSettingsView : UserControl
{
    public ControllerSettingsView()
    {
        InitializeComponent();
    }

    // RefreshControllers is a method of the view model, not a command.
    private void OnRefreshControllers(object sender, RoutedEventArgs e)
    {
        ((ControllerSettingsViewModel)DataContext).RefreshControllers();
    }
}
