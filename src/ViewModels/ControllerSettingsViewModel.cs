/*
 * Binds the controller page to the main view model. ControllerIndex, RumbleIndex and SwitchBoost
 * write through to MainWindowViewModel.Settings, change first and notify second, and any change on
 * the main view model refreshes every property here. The connected-controller list and the refresh
 * action come straight from the main view model rather than being kept locally.
 */
using System;
using System.Collections.ObjectModel;
using AstroHybrid.App.Models;

namespace AstroHybrid.App.ViewModels;

public class ControllerSettingsViewModel : ViewModelBase
{
    private readonly MainWindowViewModel _mainViewModel;

    public ControllerSettingsViewModel(MainWindowViewModel mainViewModel)
    {
        _mainViewModel = mainViewModel;
        // An empty property name signals that all properties changed, so a Settings change made by
        // any page updates every binding here.
        _mainViewModel.PropertyChanged += (sender, e) =>
        {
            OnPropertyChanged(string.Empty);
        };
    }

    /// <summary>
    /// The position in this list is the value stored in Settings.Controller, with 0 meaning Auto.
    /// </summary>
    public string[] ControllerLabels => new[]
    {
        "Auto - the controller you press (recommended)",
        "PlayStation (DualSense, DualShock 4)",
        "Xbox",
        "Switch Pro (and compatible pads)",
        "Other / generic"
    };

    public int ControllerIndex
    {
        get => _mainViewModel.Settings.Controller;
        set
        {
            if (_mainViewModel.Settings.Controller != value)
            {
                _mainViewModel.Settings.Controller = value;
                OnPropertyChanged(nameof(ControllerIndex));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    /// <summary>
    /// The position is stored in Settings.Rumble: 0 is Off and 4 is the 150% level.
    /// </summary>
    public string[] RumbleLabels => new[]
    {
        "Off",
        "Light (40%)",
        "Medium (70%, recommended)",
        "Full (100%)",
        "Strong (150%)"
    };

    public int RumbleIndex
    {
        get => _mainViewModel.Settings.Rumble;
        set
        {
            if (_mainViewModel.Settings.Rumble != value)
            {
                _mainViewModel.Settings.Rumble = value;
                OnPropertyChanged(nameof(RumbleIndex));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public bool SwitchBoost
    {
        get => _mainViewModel.Settings.SwitchBoost;
        set
        {
            if (_mainViewModel.Settings.SwitchBoost != value)
            {
                _mainViewModel.Settings.SwitchBoost = value;
                OnPropertyChanged(nameof(SwitchBoost));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public string MotionNote => "Motion sensors (shake/tilt) work on DualSense and Switch Pro controllers. Xbox and generic pads: press View/Back to tilt with right stick, press again to stop.";

    public string VibrationNote => "Vibration sets Xbox, Switch and other pads; a DualSense keeps its own haptics. Third-party Switch-style pads may need 'Stronger vibration on Switch-style pads' enabled.";

    public string TriggerNote => "DualSense adaptive triggers are supported. Trigger effect state is sent to the game so L2/R2 work correctly.";

    /// <summary>
    /// Returns the main view model's collection itself, so items added or removed there show up
    /// here through the collection's own change notifications.
    /// </summary>
    public ObservableCollection<ControllerInfo> ConnectedControllers => _mainViewModel.Controllers;

    public string RecommendedController
    {
        get
        {
            // Shows the Type of the first listed controller; an empty list gives a fixed
            // placeholder text.
            if (_mainViewModel.Controllers.Count > 0)
            {
                return _mainViewModel.Controllers[0].Type;
            }
            return "None detected";
        }
    }

    public void RefreshControllers()
    {
        // Runs the main view model's command with a null parameter; any update reaches this page
        // through the PropertyChanged handler or the shared collection.
        _mainViewModel.RefreshControllersCommand.Execute(null);
    }
}
