/*
 * Drives the launcher's main window and two of its pages from one shared state object.
 * MainWindowViewModel owns the services and loads settings, installation state, hardware and
 * controllers once, from its constructor. It exposes commands for launching, repair, rebuild,
 * moving and uninstalling, and reports progress through StatusMessage; repair, rebuild, move and
 * uninstall set IsLoading while they run. HomeViewModel and GraphicsSettingsViewModel keep no
 * settings of their own: they read from the main view model, write straight into its Settings
 * object, and re-raise all their properties on any change it announces. Settings are saved either
 * by the OnPropertyChanged override, when a Settings notification arrives outside loading, or
 * explicitly after code edits Settings fields directly.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Threading.Tasks;
using AstroHybrid.App.Models;
using AstroHybrid.App.Services;

namespace AstroHybrid.App.ViewModels
{
    /// <summary>
    /// Central state for the launcher. The page view models read HardwareInfo, InstallationState
    /// and Settings from it and push their edits back through its OnPropertyChanged.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly SettingsManager _settingsManager;
        private readonly InstallationManager _installationManager;
        private readonly HardwareDetector _hardwareDetector;
        private readonly ControllerDetector _controllerDetector;
        private readonly LauncherService _launcherService;
        /// <summary>
        /// The launcher's root folder. It is handed to every service that needs it, and later used
        /// to find the Build/RunHybrid feature file and to build GameSetup.
        /// </summary>
        private readonly string _rootDirectory;
        
        private LauncherPage _currentPage;
        /// <summary>
        /// Starts as a fresh object so bindings have something to read before InitializeAsync
        /// replaces it with the loaded settings.
        /// </summary>
        private AppSettings _settings = new AppSettings();
        private Models.InstallationState _installationState;
        private Models.HardwareInfo _hardwareInfo;
        /// <summary>
        /// The same collection instance is kept for the view model's whole life;
        /// RefreshControllersAsync clears and refills it rather than assigning a new one.
        /// </summary>
        private ObservableCollection<Models.ControllerInfo> _controllers = new ObservableCollection<Models.ControllerInfo>();
        private Models.ControllerInfo _selectedController;
        private bool _isLaunching;
        private bool _isLoading;
        private string _statusMessage = "";

        public SettingsManager SettingsManager => _settingsManager;
        /// <summary>
        /// Points at the most recently constructed instance. It is set first in the constructor,
        /// before any service exists.
        /// </summary>
        public static MainWindowViewModel Current { get; private set; }
        
        public MainWindowViewModel(string rootDirectory)
        {
            // Assigned before the managers are created, so code reaching the view model through
            // Current early can find _settingsManager still null; the override below guards for
            // that.
            Current = this;
            _rootDirectory = rootDirectory;
            _settingsManager = new SettingsManager(rootDirectory);
            _installationManager = new InstallationManager(rootDirectory);
            _hardwareDetector = new HardwareDetector();
            _controllerDetector = new ControllerDetector();
            _launcherService = new LauncherService(rootDirectory);
            
            // Wire up events
            _installationManager.StatusChanged += msg => StatusMessage = msg;
            _installationManager.ProgressChanged += pct => { };
            
            // Initialize commands
            NavigateCommand = new RelayCommand<LauncherPage>(page => CurrentPage = page);
            // The command reports itself unavailable while IsLaunching is true, so a second launch
            // cannot be started through it during a running game.
            LaunchGameCommand = new RelayCommand(async () => await LaunchGameAsync(), () => !IsLaunching);
            ApplyBestSettingsCommand = new RelayCommand(ApplyBestSettings);
            RefreshControllersCommand = new RelayCommand(RefreshControllers);
            RepairInstallationCommand = new RelayCommand(async () => await RepairInstallationAsync());
            RebuildInstallationCommand = new RelayCommand(async () => await RebuildInstallationAsync());
            OpenInstallFolderCommand = new RelayCommand(() => _installationManager.OpenInstallFolder());
            OpenLogFolderCommand = new RelayCommand(() => _installationManager.OpenLogFolder());
            ChangeInstallLocationCommand = new RelayCommand(async () => await ChangeInstallLocationAsync());
            UninstallCommand = new RelayCommand(async () => await UninstallAsync());
            
            // Load data
            _ = InitializeAsync();
        }
        
        /// <summary>
        /// Saves the settings whenever they change, except while loading.
        /// Children forward their own property changes here, so they never need to know about saving.
        /// </summary>
        public override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only a notification named Settings triggers a save. Notifications for other
            // properties, and any raised while IsLoading is true (initial load, repair, rebuild,
            // move, uninstall), do not.
            if (propertyName == nameof(Settings) && !IsLoading && _settingsManager != null)
            {
                try { _settingsManager.Save(Settings); } catch { }
            }
        }

        // Properties
        public LauncherPage CurrentPage
        {
            get => _currentPage;
            set => SetProperty(ref _currentPage, value);
        }
        
        public AppSettings Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value);
        }
        
        public Models.InstallationState InstallationState
        {
            get => _installationState;
            set => SetProperty(ref _installationState, value);
        }
        
        public Models.HardwareInfo HardwareInfo
        {
            get => _hardwareInfo;
            set => SetProperty(ref _hardwareInfo, value);
        }
        
        public ObservableCollection<Models.ControllerInfo> Controllers
        {
            get => _controllers;
            set => SetProperty(ref _controllers, value);
        }
        
        public Models.ControllerInfo SelectedController
        {
            get => _selectedController;
            set => SetProperty(ref _selectedController, value);
        }
        
        public bool IsLaunching
        {
            get => _isLaunching;
            set => SetProperty(ref _isLaunching, value);
        }
        
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }
        
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }
        
        // Commands
        public ICommand NavigateCommand { get; }
        public ICommand LaunchGameCommand { get; }
        public ICommand ApplyBestSettingsCommand { get; }
        public ICommand RefreshControllersCommand { get; }
        public ICommand RepairInstallationCommand { get; }
        public ICommand RebuildInstallationCommand { get; }
        public ICommand OpenInstallFolderCommand { get; }
        public ICommand OpenLogFolderCommand { get; }
        public ICommand ChangeInstallLocationCommand { get; }
        public ICommand UninstallCommand { get; }
        
        // Methods
        private async Task InitializeAsync()
        {
            IsLoading = true;
            StatusMessage = "Loading...";
            
            try
            {
                // Load settings
                Settings = _settingsManager.Load();
                
                // Load installation state
                InstallationState = await _installationManager.GetInstallationStateAsync();
                
                // Detect hardware
                HardwareInfo = await Task.Run(() => _hardwareDetector.DetectHardware());

                // Build the controller list
                await RefreshControllersAsync();

                // Apply the best hardware defaults once after the first install,
                // then gives control back to the user
                if (Settings.ApplyBestOnStart && (InstallationState?.IsInstalled ?? false))
                {
                    // The flag is cleared before ApplyBestSettings runs. ApplyBestSettings saves
                    // Settings, so the cleared flag is written to disk and this block does not run
                    // on later starts.
                    Settings.ApplyBestOnStart = false;
                    ApplyBestSettings();
                }
                
                // A null InstallationState counts as not installed, here and in every other
                // IsInstalled check in this class.
                StatusMessage = (InstallationState?.IsInstalled ?? false) ? "Ready" : "Setup required";

                // Does the installed game match the conversion this PC's processor needs?
                var features = GameFeatures.Load(System.IO.Path.Combine(_rootDirectory, "Build", "RunHybrid"));
                var gameSetup = new GameSetup(_rootDirectory);
                if ((InstallationState?.IsInstalled ?? false) && gameSetup.IsReleaseLayout
                    && features != null && !features.IntelConversion
                    && GameSetup.NeedsIntelConversion() && !string.IsNullOrEmpty(Settings.GameDumpPath))
                {
                    var ask = System.Windows.MessageBox.Show(
                        "This PC's processor needs an updated conversion of the game (it fixes the hang after the title screen on Intel processors).\n\n" +
                        "Convert the game again now? It takes about a minute.", "AstroHybrid",
                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information);
                    if (ask == System.Windows.MessageBoxResult.Yes)
                    {
                        StatusMessage = "Converting the game for this processor...";
                        try
                        {
                            // The conversion is done by a repair. InstallationState is reread
                            // whether or not it succeeded, and a failure only changes the status
                            // line; it does not reach the outer catch.
                            var converted = await _installationManager.RepairAsync();
                            InstallationState = await _installationManager.GetInstallationStateAsync();
                            StatusMessage = converted ? "Ready" : "Conversion failed";
                        }
                        catch (Exception ex)
                        {
                            StatusMessage = "Conversion failed: " + ex.Message;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above ends loading with the error text. Later steps in
                // the sequence are skipped, but IsLoading is still cleared in the finally block.
                StatusMessage = $"Error: {ex.Message}";
            }
            finally
            {
                IsLoading = false;
            }
        }
        
        /// <summary>
        /// Launches the game and waits for it to exit. IsLaunching stays true for the whole run,
        /// and the returned exit code decides the final status text.
        /// </summary>
        private async Task LaunchGameAsync()
        {
            // Both an unknown installation state and one that is not installed block the launch
            // with a warning. IsLaunching is not touched in that case.
            if (InstallationState == null || !InstallationState.IsInstalled)
            {
                System.Windows.MessageBox.Show("Please complete the setup first.", "AstroHybrid", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }
            
            IsLaunching = true;
            StatusMessage = "Launching Astro Bot...";
            
            try
            {
                int exitCode;
                if (Settings.FrameGenMode != 0)
                    exitCode = await _launcherService.LaunchGameAsync(Settings);
                else if (Settings.Upscale != 0)
                    exitCode = await _launcherService.LaunchGameAsync(Settings);
                else
                    exitCode = await _launcherService.LaunchGameAsync(Settings);
                
                // Exit code 0 is reported as a normal exit. Any other value is shown as is, for
                // example "Game exited with code 1".
                StatusMessage = exitCode == 0 ? "Game exited normally" : $"Game exited with code {exitCode}";
            }
            catch (Exception ex)
            {
                StatusMessage = $"Launch error: {ex.Message}";
                System.Windows.MessageBox.Show($"Failed to launch game:\n{ex.Message}", "AstroHybrid", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                IsLaunching = false;
            }
        }
        
        /// <summary>
        /// Overwrites the user's settings with hardware-based defaults. Because it edits fields
        /// inside Settings rather than assigning the property, no Settings notification fires, so
        /// it saves explicitly at the end.
        /// </summary>
        private void ApplyBestSettings()
        {
            if (HardwareInfo == null) return;

            // Best defaults for this hardware
            var best = PickBestSettings(HardwareInfo);

            // Lighting, Fps, Speed and Controller go back to index 0. Fps index 0 is the "30 FPS -
            // steady" entry in GraphicsSettingsViewModel.FpsLabels. Rumble is set to 2, and
            // resolution and the NVIDIA options come from PickBestSettings.
            Settings.Lighting = 0;
            Settings.Fps = 0;
            Settings.Speed = 0;
            Settings.Size = best.Size;
            Settings.Fullscreen = true;
            Settings.Upscale = best.Upscale;
            Settings.FrameGenMode = best.FrameGenMode;
            Settings.FrameGenTarget = best.FrameGenTarget;
            Settings.LowLatency = best.LowLatency;
            Settings.Controller = 0;
            Settings.Rumble = 2;

            _settingsManager.Save(Settings);
            StatusMessage = "Applied best settings for this PC";
        }
        
        private void RefreshControllers()
        {
            // Fire-and-forget wrapper, so the synchronous RelayCommand constructor can accept it;
            // the awaited form is used during start-up.
            _ = RefreshControllersAsync();
        }

        private async Task RefreshControllersAsync()
        {
            // Detection runs on the thread pool. The collection is refilled after the await on the
            // calling context, so a list bound to Controllers updates from the thread that started
            // the refresh.
            var detected = await Task.Run(() => _controllerDetector.DetectControllers());
            Controllers.Clear();
            foreach (var c in detected)
                Controllers.Add(c);
        }
        
        /// <summary>
        /// Repair needs a game dump. If none is recorded, the user picks a folder, which must pass
        /// GameValidator before it is stored. The path is saved before the confirmation, so
        /// answering No there still keeps the chosen dump.
        /// </summary>
        private async Task RepairInstallationAsync()
        {
            // Ask for the dump folder if none is known yet
            if (string.IsNullOrEmpty(Settings.GameDumpPath))
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.Description = "Select your Astro Bot dump folder (the one with eboot.bin)";
                    dialog.ShowNewFolderButton = false;
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;
                    var validation = await new GameValidator().ValidateGameDumpAsync(dialog.SelectedPath);
                    if (!validation.IsValid)
                    {
                        // Uses the validator's own message when it provides one, with a generic
                        // text as fallback.
                        System.Windows.MessageBox.Show(validation.ValidationError ?? "That folder is not an Astro Bot dump.", "AstroHybrid",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        return;
                    }
                    Settings.GameDumpPath = dialog.SelectedPath;
                    _settingsManager.Save(Settings);
                }
            }

            var result = System.Windows.MessageBox.Show("This will rebuild the installation from your game dump. Continue?",
                "Repair Installation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (result != System.Windows.MessageBoxResult.Yes)
                return;

            // IsLoading is raised only after the user confirms, so cancelling at any earlier
            // prompt leaves the window untouched.
            IsLoading = true;
            StatusMessage = "Repairing installation...";

            try
            {
                // InstallationState is reread only after a successful repair. On failure or
                // exception it keeps its previous value.
                var success = await _installationManager.RepairAsync();
                if (success)
                {
                    InstallationState = await _installationManager.GetInstallationStateAsync();
                    StatusMessage = "Repair complete";
                }
                else
                {
                    StatusMessage = "Repair failed";
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Repair error: {ex.Message}";
            }
            finally
            {
                IsLoading = false;
            }
        }
        
        /// <summary>
        /// Same flow as RepairInstallationAsync: make sure a validated dump path is stored,
        /// confirm, then run the manager's RebuildAsync instead of RepairAsync.
        /// </summary>
        private async Task RebuildInstallationAsync()
        {
            if (string.IsNullOrEmpty(Settings.GameDumpPath))
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.Description = "Select your Astro Bot dump folder (the one with eboot.bin)";
                    dialog.ShowNewFolderButton = false;
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;
                    var validation = await new GameValidator().ValidateGameDumpAsync(dialog.SelectedPath);
                    if (!validation.IsValid)
                    {
                        System.Windows.MessageBox.Show(validation.ValidationError ?? "That folder is not an Astro Bot dump.", "AstroHybrid",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        return;
                    }
                    Settings.GameDumpPath = dialog.SelectedPath;
                    _settingsManager.Save(Settings);
                }
            }

            var result = System.Windows.MessageBox.Show("This will completely rebuild the installation. Continue?",
                "Rebuild Installation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (result != System.Windows.MessageBoxResult.Yes)
                return;
            
            IsLoading = true;
            StatusMessage = "Rebuilding installation...";
            
            try
            {
                // As with repair, the installation state is refreshed only when the rebuild
                // reports success.
                var success = await _installationManager.RebuildAsync();
                if (success)
                {
                    InstallationState = await _installationManager.GetInstallationStateAsync();
                    StatusMessage = "Rebuild complete";
                }
                else
                {
                    StatusMessage = "Rebuild failed";
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Rebuild error: {ex.Message}";
            }
            finally
            {
                IsLoading = false;
            }
        }
        
        /// <summary>
        /// Moves the installation to a folder the user picks; a new folder may be created in the
        /// dialog. Cancelling the dialog does nothing. After the move the installation state is
        /// reread from the manager.
        /// </summary>
        private async Task ChangeInstallLocationAsync()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Select new installation location",
                ShowNewFolderButton = true
            })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    IsLoading = true;
                    StatusMessage = "Moving installation...";
                    
                    try
                    {
                        await _installationManager.ChangeInstallLocationAsync(dialog.SelectedPath);
                        InstallationState = await _installationManager.GetInstallationStateAsync();
                        StatusMessage = "Installation moved successfully";
                    }
                    catch (Exception ex)
                    {
                        StatusMessage = $"Move error: {ex.Message}";
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Two separate Yes answers are required before anything is removed.
        /// </summary>
        private async Task UninstallAsync()
        {
            var result = System.Windows.MessageBox.Show(
                "This will remove all AstroHybrid generated files. Your original game dump will NOT be deleted. Continue?",
                "Uninstall AstroHybrid", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
                
            if (result != System.Windows.MessageBoxResult.Yes)
                return;
            
            // Second confirmation
            result = System.Windows.MessageBox.Show(
                "Are you sure? This cannot be undone.",
                "Confirm Uninstall", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
                
            if (result != System.Windows.MessageBoxResult.Yes)
                return;
            
            IsLoading = true;
            StatusMessage = "Uninstalling...";
            
            try
            {
                // The manager is told to delete settings as well. The view model then replaces its
                // own Settings with defaults that mark first run as not complete.
                await _installationManager.UninstallAsync(deleteSettings: true);
                InstallationState = await _installationManager.GetInstallationStateAsync();
                // This assignment happens while IsLoading is true, so the OnPropertyChanged
                // override does not save it; the explicit Save on the next line writes the reset
                // settings.
                Settings = new AppSettings { FirstRunComplete = false };
                _settingsManager.Save(Settings);
                StatusMessage = "Uninstall complete. Run setup to reinstall.";
            }
            catch (Exception ex)
            {
                StatusMessage = $"Uninstall error: {ex.Message}";
            }
            finally
            {
                IsLoading = false;
            }
        }
        
        // Best-setup maths
        private (int Size, int Upscale, int FrameGenMode, int FrameGenTarget, bool LowLatency) PickBestSettings(Models.HardwareInfo pc)
        {
            // Kept in step with ResolutionLabels and HomeViewModel's resList, where index 0 is
            // 1280x720 and index 3 is 2560x1440.
            int[] widths = { 1280, 1600, 1920, 2560 };
            int[] heights = { 720, 900, 1080, 1440 };
            int bestSize = 2; // 1920 x 1080
            // Takes the largest entry that fits the screen in both dimensions. A 1920x1200 screen
            // fits indexes 0 to 2 and gives 2; a 1366x768 screen fits only 0. If nothing fits, the
            // default of 2 stays.
            for (int i = 0; i < widths.Length; i++)
                if (widths[i] <= pc.ScreenWidth && heights[i] <= pc.ScreenHeight) bestSize = i;

            // Defaults mean game upscaling, frame generation off, and target index 2, which is 60
            // FPS in the target list.
            int upscale = 0, fgMode = 0, fgTarget = 2;
            bool lowLatency = false;

            // DLSS and Reflex on RTX 20 and newer, frame generation on RTX 40 and newer
            if (pc.RtxSeries >= 20) { upscale = 1; lowLatency = true; }
            if (pc.RtxSeries >= 40)
            {
                fgMode = 1; // Auto, reaches the target by itself
                // Only RTX 50 and newer get targets above 60, depending on refresh rate. For
                // example, 144 Hz gives 120, 100 Hz gives 90, and an RTX 40 card always gets 60.
                int tgt = pc.RtxSeries >= 50 && pc.RefreshRate >= 120 ? 120 :
                          pc.RtxSeries >= 50 && pc.RefreshRate >= 90 ? 90 : 60;
                // The same values, in the same order, as FrameGenNote's table and
                // FrameGenTargetLabels. A 120 target therefore becomes index 4, and 60 becomes
                // index 2.
                int[] opts = { 0, 50, 60, 90, 120, 144, 165 };
                fgTarget = Array.IndexOf(opts, tgt);
                // Falls back to the 60 FPS index if the target is not in the table.
                if (fgTarget < 0) fgTarget = 2;
            }

            return (bestSize, upscale, fgMode, fgTarget, lowLatency);
        }
    }

    /// <summary>
    /// Read-only summary for the home page. Every value is computed on demand from the main view
    /// model.
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        private readonly MainWindowViewModel _mainViewModel;

        public HomeViewModel(MainWindowViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
            _mainViewModel.PropertyChanged += (s, e) =>
            {
                // An empty property name tells WPF bindings that every property changed. Any
                // change on the main view model therefore refreshes all computed text on this
                // page.
                OnPropertyChanged(string.Empty);
            };
            
            NavigateToSettingsCommand = new RelayCommand(() => _mainViewModel.CurrentPage = LauncherPage.GraphicsSettings);
            NavigateToInstallationCommand = new RelayCommand(() => _mainViewModel.CurrentPage = LauncherPage.Installation);
        }
        
        // Properties
        public string GameStatus => _mainViewModel.InstallationState?.IsInstalled == true ? "Installed and Ready" : "Not Installed";
        public string GameVersion => _mainViewModel.InstallationState?.GameVersion ?? "Unknown";
        public string GameTitleId => _mainViewModel.InstallationState?.GameTitleId ?? "Unknown";
        public string CpuInfo => _mainViewModel.HardwareInfo?.CpuName ?? "Unknown";
        public string GpuInfo => _mainViewModel.HardwareInfo?.GpuName ?? "Unknown";
        /// <summary>
        /// When HardwareInfo is null the lifted comparison is false, so a missing detection and a
        /// zero RAM size both show "Unknown".
        /// </summary>
        public string RamInfo => _mainViewModel.HardwareInfo?.RamGb > 0 ? $"{_mainViewModel.HardwareInfo.RamGb} GB" : "Unknown";
        public string DisplayInfo => _mainViewModel.HardwareInfo != null ? 
            $"{_mainViewModel.HardwareInfo.ScreenWidth}x{_mainViewModel.HardwareInfo.ScreenHeight}\n{_mainViewModel.HardwareInfo.RefreshRate} Hz" : "Unknown";
        public string CurrentGraphicsConfig => BuildGraphicsConfigString();
        public bool CanLaunch => _mainViewModel.InstallationState?.IsInstalled == true;
        
        public ICommand NavigateToSettingsCommand { get; }
        public ICommand NavigateToInstallationCommand { get; }
        
        /// <summary>
        /// Builds a one-line summary joined with " | ". For example, Size 2, fullscreen, DLSS,
        /// FrameGenMode 1 and low latency give "1920x1080 | Fullscreen | DLSS | FG Auto | Reflex".
        /// A Size outside the four entries is left out.
        /// </summary>
        private string BuildGraphicsConfigString()
        {
            var parts = new System.Collections.Generic.List<string>();
            string[] resList = { "1280x720", "1600x900", "1920x1080", "2560x1440" };
            if (_mainViewModel.Settings.Size >= 0 && _mainViewModel.Settings.Size < resList.Length)
                parts.Add(resList[_mainViewModel.Settings.Size]);
            parts.Add(_mainViewModel.Settings.Fullscreen ? "Fullscreen" : "Windowed");
            if (_mainViewModel.Settings.Upscale != 0) parts.Add("DLSS");
            if (_mainViewModel.Settings.FrameGenMode != 0)
            {
                // Index 0 is empty because off is handled by the check above. FrameGenMode values
                // of 5 or more are left out of the summary.
                string[] fg = { "", "Auto", "2x", "3x", "4x" };
                if (_mainViewModel.Settings.FrameGenMode < fg.Length)
                    parts.Add($"FG {fg[_mainViewModel.Settings.FrameGenMode]}");
            }
            if (_mainViewModel.Settings.LowLatency) parts.Add("Reflex");
            return string.Join(" | ", parts);
        }
    }
    
    /// <summary>
    /// Two-way bridge for the graphics page. Each setter writes into the main view model's Settings
    /// object, raises its own notification and those of dependent properties, then raises Settings
    /// on the main view model so the change is saved.
    /// </summary>
    public class GraphicsSettingsViewModel : ViewModelBase
    {
        private readonly MainWindowViewModel _mainViewModel;
        public GraphicsSettingsViewModel(MainWindowViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
            // Like the home page, any change on the main view model re-raises every property here.
            // This includes the Settings notification that each setter here triggers.
            _mainViewModel.PropertyChanged += (s, e) => OnPropertyChanged(string.Empty);
        }
        
        /// <summary>
        /// The position in this list is stored as Settings.Size, and matches the resolution table
        /// in PickBestSettings.
        /// </summary>
        public string[] ResolutionLabels => new[] { "1280 x 720", "1600 x 900", "1920 x 1080", "2560 x 1440" };

        public int ResolutionIndex
        {
            get => _mainViewModel.Settings.Size;
            // The equality check keeps an unchanged value from triggering a notification or a
            // save.
            set { if (_mainViewModel.Settings.Size != value) { _mainViewModel.Settings.Size = value; OnPropertyChanged(nameof(ResolutionIndex)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        public bool Fullscreen
        {
            get => _mainViewModel.Settings.Fullscreen;
            set { if (_mainViewModel.Settings.Fullscreen != value) { _mainViewModel.Settings.Fullscreen = value; OnPropertyChanged(nameof(Fullscreen)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        /// <summary>
        /// VSync can be used only while frame generation is off; the FrameGenIndex setter re-raises
        /// this and its note.
        /// </summary>
        public bool IsVSyncAvailable => _mainViewModel.Settings.FrameGenMode == 0;
        public string VSyncNote => IsVSyncAvailable
            ? "Locks presentation to your screen's refresh (no tearing)."
            : "Not available with frame generation: NVIDIA frame generation can't use VSync with Vulkan. For no tearing, use a G-Sync / FreeSync screen (with G-Sync on, keep the on-screen target below its refresh rate), or turn frame generation off and tick VSync.";

        public bool VSync
        {
            get => _mainViewModel.Settings.VSync;
            set { if (_mainViewModel.Settings.VSync != value) { _mainViewModel.Settings.VSync = value; OnPropertyChanged(nameof(VSync)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        /// <summary>
        /// The game FPS limit applies only with frame generation off. With frame generation on,
        /// FrameGenNote describes the limit derived from the target instead.
        /// </summary>
        public bool IsFpsLimitEnabled => _mainViewModel.Settings.FrameGenMode == 0;
        public string FpsLimitNote => IsFpsLimitEnabled
            ? "The game may run below the selected limit in demanding scenes."
            : "Frame generation is on: the game's own limit comes from the frame generation target below (60 on screen = game at 30 x2). Turn frame generation off to use this limit.";

        /// <summary>
        /// Index 0 is the 30 FPS entry that ApplyBestSettings selects.
        /// </summary>
        public string[] FpsLabels => new[] { "30 FPS - steady (recommended)", "35 FPS", "45 FPS", "50 FPS", "55 FPS", "60 FPS", "No limit" };

        public int FpsIndex
        {
            get => _mainViewModel.Settings.Fps;
            set { if (_mainViewModel.Settings.Fps != value) { _mainViewModel.Settings.Fps = value; OnPropertyChanged(nameof(FpsIndex)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        public string[] UpscaleLabels => new[] { "Game's own (default)", "NVIDIA DLSS - sharper image" };

        public int UpscaleIndex
        {
            get => _mainViewModel.Settings.Upscale;
            // Changing the upscaler also re-raises IsFrameGenAvailable, because frame generation
            // requires an upscale index other than 0.
            set { if (_mainViewModel.Settings.Upscale != value) { _mainViewModel.Settings.Upscale = value; OnPropertyChanged(nameof(UpscaleIndex)); OnPropertyChanged(nameof(IsFrameGenAvailable)); OnPropertyChanged(nameof(FrameGenNote)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        public string[] FrameGenLabels => new[] { "Off (default)", "Auto - reach target (recommended)", "Fixed 2x", "Fixed 3x", "Fixed 4x" };

        public int FrameGenIndex
        {
            get => _mainViewModel.Settings.FrameGenMode;
            // Frame generation mode drives several other controls, so their availability flags and
            // notes are re-raised along with the index.
            set { if (_mainViewModel.Settings.FrameGenMode != value) { _mainViewModel.Settings.FrameGenMode = value; OnPropertyChanged(nameof(FrameGenIndex)); OnPropertyChanged(nameof(IsFrameGenTargetEnabled)); OnPropertyChanged(nameof(FrameGenNote)); OnPropertyChanged(nameof(IsFpsLimitEnabled)); OnPropertyChanged(nameof(IsVSyncAvailable)); OnPropertyChanged(nameof(VSyncNote)); OnPropertyChanged(nameof(FpsLimitNote)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        /// <summary>
        /// Order must match the opts tables in FrameGenNote and PickBestSettings, where index 0
        /// means no lock.
        /// </summary>
        public string[] FrameGenTargetLabels => new[] { "No lock - game as fast as it can", "50 FPS on screen", "60 FPS on screen (recommended)", "90 FPS on screen", "120 FPS on screen", "144 FPS on screen", "165 FPS on screen" };

        public int FrameGenTargetIndex
        {
            get => _mainViewModel.Settings.FrameGenTarget;
            set { if (_mainViewModel.Settings.FrameGenTarget != value) { _mainViewModel.Settings.FrameGenTarget = value; OnPropertyChanged(nameof(FrameGenTargetIndex)); OnPropertyChanged(nameof(FrameGenNote)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        public bool LowLatency
        {
            get => _mainViewModel.Settings.LowLatency;
            set { if (_mainViewModel.Settings.LowLatency != value) { _mainViewModel.Settings.LowLatency = value; OnPropertyChanged(nameof(LowLatency)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        public string[] OverlayLabels => new[] { "Off (F2 shows it)", "FPS only", "FPS + CPU, GPU, VRAM, RAM", "Everything (all stats)" };

        public int OverlayIndex
        {
            get => _mainViewModel.Settings.Overlay;
            set { if (_mainViewModel.Settings.Overlay != value) { _mainViewModel.Settings.Overlay = value; OnPropertyChanged(nameof(OverlayIndex)); _mainViewModel.OnPropertyChanged("Settings"); } }
        }

        /// <summary>
        /// Requires both detected hardware support and an upscale choice other than the game's own;
        /// unknown hardware counts as unsupported.
        /// </summary>
        public bool IsFrameGenAvailable => _mainViewModel.HardwareInfo?.SupportsFrameGeneration == true && UpscaleIndex != 0;
        public bool IsFrameGenTargetEnabled => FrameGenIndex != 0;
        public bool SupportsDlss => _mainViewModel.HardwareInfo?.SupportsDlss == true;
        public bool SupportsReflex => _mainViewModel.HardwareInfo?.SupportsReflex == true;
        /// <summary>
        /// Describes how game FPS and on-screen FPS relate. For Auto, the game is capped at half
        /// the target, with 30 as the minimum. For fixed modes the game cap is the target divided
        /// by the multiplier, also at least 30.
        /// </summary>
        public string FrameGenNote
        {
            get
            {
                if (FrameGenIndex == 0)
                    return "Frame generation multiplies the frames you see (30 FPS limit x2 = 60 on screen) and turns Reflex on itself. It runs only while the game window is focused. Do not also use NVIDIA Smooth Motion.";
                int[] opts = { 0, 50, 60, 90, 120, 144, 165 };
                // An out-of-range target index is treated as 60.
                int target = FrameGenTargetIndex >= 0 && FrameGenTargetIndex < opts.Length ? opts[FrameGenTargetIndex] : 60;
                // Auto (1) is shown as x2 in the unlocked case. Fixed modes 2 to 4 use their index
                // as the multiplier.
                int level = FrameGenIndex == 1 ? 2 : FrameGenIndex;
                if (FrameGenIndex == 1 && target > 0)
                {
                    // For Auto: target 60 gives 30, target 120 gives 60, and target 50 gives 25,
                    // raised to 30.
                    int cap = Math.Max(30, target / 2);
                    return $"Game up to {cap} FPS; x2 to x4 picked in game to stay at {target}+ FPS on screen";
                }
                if (target == 0)
                    return $"Game unlocked, x{level} on screen (e.g. 30 -> {30 * level})";
                // For fixed modes: 3x with target 120 gives 40 x3 = 120. 4x with target 90 gives
                // 22, raised to 30, so 30 x4 = 120, which is above the target.
                int maxGame = Math.Max(30, target / level);
                return $"Game up to {maxGame} FPS x{level} = {maxGame * level} on screen";
            }
        }

        /// <summary>
        /// Checks the highest RTX series first, so a 50-series card gets the multi-frame-generation
        /// text. Cards below 20 fall through to the game's own upscaling note, and unknown hardware
        /// yields an empty string.
        /// </summary>
        public string HardwareNote
        {
            get
            {
                if (_mainViewModel.HardwareInfo == null) return "";
                var gpu = _mainViewModel.HardwareInfo.GpuName;
                if (_mainViewModel.HardwareInfo.RtxSeries >= 50)
                    return $"{gpu}: DLSS + Multi Frame Gen (up to 4x) + Reflex available";
                if (_mainViewModel.HardwareInfo.RtxSeries >= 40)
                    return $"{gpu}: DLSS + Frame Gen (2x) + Reflex available";
                if (_mainViewModel.HardwareInfo.RtxSeries >= 20)
                    return $"{gpu}: DLSS + Reflex available (Frame Gen needs RTX 40+)";
                return $"{gpu}: Using game's own upscaling (NVIDIA features need RTX 20+)";
            }
        }
    }
}
