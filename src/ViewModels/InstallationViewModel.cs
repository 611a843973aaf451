/*
 * Presents the main view model's installation state and manifest versions as display strings, with
 * fixed placeholder texts where data is missing. Every command except RunSetupAgainCommand just
 * forwards to the matching command on the main view model with a null parameter. RunSetupAgain
 * instead edits and saves Settings itself, then returns to the home page. The constructor's
 * handler raises every property again whenever the main view model changes.
 */
using System.Windows.Input;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.ViewModels;

public class InstallationViewModel : ViewModelBase
{
    private readonly MainWindowViewModel _mainViewModel;

    public InstallationViewModel(MainWindowViewModel mainViewModel)
    {
        _mainViewModel = mainViewModel;
        _mainViewModel.PropertyChanged += (sender, e) =>
        {
            OnPropertyChanged(string.Empty);
        };

        RepairCommand = new RelayCommand(() => _mainViewModel.RepairInstallationCommand.Execute(null));
        RebuildCommand = new RelayCommand(() => _mainViewModel.RebuildInstallationCommand.Execute(null));
        ChangeLocationCommand = new RelayCommand(() => _mainViewModel.ChangeInstallLocationCommand.Execute(null));
        OpenInstallFolderCommand = new RelayCommand(() => _mainViewModel.OpenInstallFolderCommand.Execute(null));
        OpenLogFolderCommand = new RelayCommand(() => _mainViewModel.OpenLogFolderCommand.Execute(null));
        UninstallCommand = new RelayCommand(() => _mainViewModel.UninstallCommand.Execute(null));
        RunSetupAgainCommand = new RelayCommand(RunSetupAgain);
    }

    public InstallationState? State => _mainViewModel.InstallationState;

    public string InstallPath => _mainViewModel.InstallationState?.InstallPath ?? "Not installed";

    public string GameDumpPath => _mainViewModel.InstallationState?.GameDumpPath ?? "Not configured";

    public string GameVersion => _mainViewModel.InstallationState?.GameVersion ?? "Unknown";

    public string GameTitleId => _mainViewModel.InstallationState?.GameTitleId ?? "Unknown";

    /// <summary>
    /// A null state or a null timestamp gives Never; otherwise the time is shown as year-month-day
    /// and 24-hour hour:minute.
    /// </summary>
    public string InstalledAt => _mainViewModel.InstallationState?.InstalledAt?.ToString("yyyy-MM-dd HH:mm") ?? "Never";

    public string InstallSize
    {
        get
        {
            // A null state compares as false under lifted comparison, so both a missing state and
            // a zero or negative size fall through to Unknown.
            if (_mainViewModel.InstallationState?.InstallSizeBytes > 0)
            {
                return FormatBytes(_mainViewModel.InstallationState.InstallSizeBytes);
            }
            return "Unknown";
        }
    }

    public bool IsInstalled => _mainViewModel.InstallationState?.IsInstalled ?? false;

    public string AnyPs5Version => 
        _mainViewModel.Settings.InstallationManifest?.AnyPs5Version ?? "Unknown";

    public string KytyVersion => 
        _mainViewModel.Settings.InstallationManifest?.KytyVersion ?? "Unknown";

    public ICommand RepairCommand { get; }
    public ICommand RebuildCommand { get; }
    public ICommand ChangeLocationCommand { get; }
    public ICommand OpenInstallFolderCommand { get; }
    public ICommand OpenLogFolderCommand { get; }
    public ICommand UninstallCommand { get; }
    public ICommand RunSetupAgainCommand { get; }

    private void RunSetupAgain()
    {
        // The cleared flag is written to the settings file before the page changes, and Save also
        // replaces the SettingsManager's cached copy.
        _mainViewModel.Settings.FirstRunComplete = false;
        _mainViewModel.SettingsManager.Save(_mainViewModel.Settings);
        _mainViewModel.CurrentPage = LauncherPage.Home;
    }

    /// <summary>
    /// Works the same way as GameValidator.FormatBytes: it divides repeatedly by 1024 and prints
    /// one decimal, so 3221225472 bytes gives 3.0 GB.
    /// </summary>
    private static string FormatBytes(long bytes)
    {
        string[] sizes = { "B", "KB", "MB", "GB", "TB" };
        int order = 0;
        double size = bytes;
        while (size >= 1024 && order < sizes.Length - 1)
        {
            order++;
            size /= 1024;
        }
        return $"{size:F1} {sizes[order]}";
    }
}
