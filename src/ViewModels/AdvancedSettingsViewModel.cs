/*
 * Exposes the main view model's Settings to an advanced-settings page as bindable properties and
 * keeps no settings state of its own. Each setter writes through to MainWindowViewModel.Settings
 * only when the value changes. It then raises its own change event, followed by Settings on the
 * main view model. That main event reaches the constructor's handler, which raises a change for
 * every property here, so all bound controls read their values again. Index properties map
 * selector positions onto stored codes, and the label arrays supply the display text.
 */
using AstroHybrid.App.Models;

namespace AstroHybrid.App.ViewModels;

public class AdvancedSettingsViewModel : ViewModelBase
{
    private readonly MainWindowViewModel _mainViewModel;

    public AdvancedSettingsViewModel(MainWindowViewModel mainViewModel)
    {
        _mainViewModel = mainViewModel;
        // Every change on the main view model, including the ones this class triggers itself, is
        // forwarded with an empty property name, which tells bindings that all properties changed.
        _mainViewModel.PropertyChanged += (sender, e) =>
        {
            OnPropertyChanged(string.Empty);
        };
    }

    /// <summary>
    /// The position in this array is the value stored in Settings.Lighting: 0 for faster lighting,
    /// 1 for original.
    /// </summary>
    public string[] LightingLabels => new[]
    {
        "Faster lighting (recommended)",
        "Original lighting (slower)"
    };

    public int LightingIndex
    {
        get => _mainViewModel.Settings.Lighting;
        set
        {
            // The equality test stops a write of the same value from raising events again.
            if (_mainViewModel.Settings.Lighting != value)
            {
                _mainViewModel.Settings.Lighting = value;
                OnPropertyChanged(nameof(LightingIndex));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public string[] LanguageLabels => LanguageNames;

    public int LanguageIndex
    {
        // Stored codes 0 to 30 shift up by one to skip the Auto entry at position 0; -1 or any
        // code outside that range shows as Auto. For example, code 1 shows position 2, the third
        // label.
        get => _mainViewModel.Settings.Language >= 0 && _mainViewModel.Settings.Language <= 30 ? _mainViewModel.Settings.Language + 1 : 0;
        set
        {
            // The reverse of the getter: position 0 or any negative position stores -1, and
            // position 5 stores code 4.
            int languageCode = value <= 0 ? -1 : value - 1;
            if (_mainViewModel.Settings.Language != languageCode)
            {
                _mainViewModel.Settings.Language = languageCode;
                OnPropertyChanged(nameof(LanguageIndex));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public string LanguageNote => "The language the game shows its text in. Auto follows your Windows language when the game has it.";

    /// <summary>
    /// Auto plus 31 names, so positions 0 to 31 match the 0 to 30 code range that the getter
    /// accepts.
    /// </summary>
    private static readonly string[] LanguageNames =
    {
        "Auto (Windows language)",
        "Japanese", "English (United States)", "French", "Spanish", "German", "Italian",
        "Dutch", "Portuguese (Portugal)", "Russian", "Korean", "Chinese (Traditional)",
        "Chinese (Simplified)", "Finnish", "Swedish", "Danish", "Norwegian", "Polish",
        "Portuguese (Brazil)", "English (United Kingdom)", "Turkish", "Spanish (Latin America)",
        "Arabic", "French (Canada)", "Czech", "Hungarian", "Greek", "Romanian", "Thai",
        "Vietnamese", "Indonesian", "Ukrainian"
    };

    /// <summary>
    /// The position is stored directly as Settings.Speed; the labels step down from 100% to 75% in
    /// 5% steps.
    /// </summary>
    public string[] SpeedLabels => new[]
    {
        "100% - real time",
        "95%",
        "90%",
        "85%",
        "80%",
        "75% (recommended)"
    };

    public int SpeedIndex
    {
        get => _mainViewModel.Settings.Speed;
        set
        {
            if (_mainViewModel.Settings.Speed != value)
            {
                _mainViewModel.Settings.Speed = value;
                OnPropertyChanged(nameof(SpeedIndex));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public bool HangWatchdog
    {
        get => _mainViewModel.Settings.HangWatchdog;
        set
        {
            // Equals on the boxed values compares by value, so this gives the same change test as
            // != for these types.
            if (!Equals(_mainViewModel.Settings.HangWatchdog, value))
            {
                _mainViewModel.Settings.HangWatchdog = value;
                OnPropertyChanged(nameof(HangWatchdog));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public bool ShaderCache
    {
        get => _mainViewModel.Settings.ShaderCache;
        set
        {
            if (!Equals(_mainViewModel.Settings.ShaderCache, value))
            {
                _mainViewModel.Settings.ShaderCache = value;
                OnPropertyChanged(nameof(ShaderCache));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public bool DrawPrepTuning
    {
        get => _mainViewModel.Settings.DrawPrepTuning;
        set
        {
            if (!Equals(_mainViewModel.Settings.DrawPrepTuning, value))
            {
                _mainViewModel.Settings.DrawPrepTuning = value;
                OnPropertyChanged(nameof(DrawPrepTuning));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public string Priority
    {
        get => _mainViewModel.Settings.Priority;
        set
        {
            // Stored as given; PriorityOptions lists the texts that a selector offers.
            if (!Equals(_mainViewModel.Settings.Priority, value))
            {
                _mainViewModel.Settings.Priority = value;
                OnPropertyChanged(nameof(Priority));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public string[] PriorityOptions => new[]
    {
        "normal",
        "abovenormal",
        "high"
    };

    public int CpPriority
    {
        get => _mainViewModel.Settings.CpPriority;
        set
        {
            if (!Equals(_mainViewModel.Settings.CpPriority, value))
            {
                _mainViewModel.Settings.CpPriority = value;
                OnPropertyChanged(nameof(CpPriority));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public int[] CpPriorityOptions => new[]
    {
        1,
        2
    };

    public bool MotionControls
    {
        get => _mainViewModel.Settings.MotionControls;
        set
        {
            if (!Equals(_mainViewModel.Settings.MotionControls, value))
            {
                _mainViewModel.Settings.MotionControls = value;
                OnPropertyChanged(nameof(MotionControls));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    public bool TriggerState
    {
        get => _mainViewModel.Settings.TriggerState;
        set
        {
            if (!Equals(_mainViewModel.Settings.TriggerState, value))
            {
                _mainViewModel.Settings.TriggerState = value;
                OnPropertyChanged(nameof(TriggerState));
                _mainViewModel.OnPropertyChanged(nameof(MainWindowViewModel.Settings));
            }
        }
    }

    /// <summary>
    /// A plain auto-property that raises no change event; its value lives only in this instance and
    /// is never written to Settings.
    /// </summary>
    public bool IsExperimentalExpanded { get; set; } = false;

    /// <summary>
    /// The notes below are fixed display strings and do not depend on Settings.
    /// </summary>
    public string LightingNote => "Faster lighting uses the NonRT renderer (AstroBot-NonRT.exe) which disables GI probes and some lighting shaders for better performance.";

    public string SpeedNote => "The game runs in real-time regardless of FPS. Lower values slow down the game simulation.";

    public string HangWatchdogNote => "Records diagnostics when the game hangs. Turn on when reporting a freeze; it costs about 1.8 ms per frame on RTX 50 cards, so it is off by default.";

    public string ShaderCacheNote => "Persistent shader and pipeline caches eliminate late shader compiles (100-117ms hitches). Requires title ID.";

    public string DrawPrepNote => "Raises draw-prep helper priority to match CP priority, reducing CP spin time by ~1.2ms/frame when other programs run.";

    public string PriorityNote => "Process priority (above normal recommended) and the command-processor thread priority (2 = highest) keep other programs off the reserved core.";

    public string MotionNote => "Enables accelerometer/gyroscope input for shake and tilt moves. Disable if your controller doesn't have motion sensors.";

    public string TriggerStateNote => "Enables DualSense trigger effect state reporting. The game ignores L2/R2 without it.";

    public string ExperimentalWarning => "Experimental features may cause instability. Only enable if you understand the risks and are prepared to debug issues.";
}
