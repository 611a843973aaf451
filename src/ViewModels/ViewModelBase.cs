using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AstroHybrid.App.ViewModels;

/// <summary>
/// Raises PropertyChanged for the WPF bindings. OnPropertyChanged is public and virtual, because the
/// page view models raise it on the main view model, which saves the settings from it.
/// </summary>
public abstract class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
