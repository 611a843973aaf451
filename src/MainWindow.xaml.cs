using System;
using System.Collections.Generic;
using System.Windows;
using AstroHybrid.App.Models;
using AstroHybrid.App.ViewModels;
using AstroHybrid.App.Views;

namespace AstroHybrid.App;

/// <summary>
/// Creates the main view model on the launcher's own folder and one view per page, and shows the
/// page of CurrentPage.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        var main = new MainWindowViewModel(AppContext.BaseDirectory);
        var pages = new Dictionary<LauncherPage, FrameworkElement>
        {
            [LauncherPage.Home] = new HomeView { DataContext = new HomeViewModel(main) },
            [LauncherPage.GraphicsSettings] = new GraphicsSettingsView { DataContext = new GraphicsSettingsViewModel(main) },
            [LauncherPage.ControllerSettings] = new ControllerSettingsView { DataContext = new ControllerSettingsViewModel(main) },
            [LauncherPage.AdvancedSettings] = new AdvancedSettingsView { DataContext = new AdvancedSettingsViewModel(main) },
            [LauncherPage.Installation] = new InstallationView { DataContext = new InstallationViewModel(main) }
        };
        main.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(MainWindowViewModel.CurrentPage))
                PageHost.Content = pages[main.CurrentPage];
        };

        // Setup is the installation: a start that has not run it yet, or that "Run setup again"
        // or Uninstall asked for, opens the Installation page once; otherwise Home.
        var settings = main.SettingsManager.Load();
        if (!settings.FirstRunComplete)
        {
            main.CurrentPage = LauncherPage.Installation;
            settings.FirstRunComplete = true;
            main.SettingsManager.Save(settings);
        }
        PageHost.Content = pages[main.CurrentPage];
        DataContext = main;
    }
}
