using System.Windows.Controls;

namespace AstroHybrid.App.Views;

public partial class AdvancedSettingsView : UserControl
{
    public AdvancedSettingsView()
    {
        InitializeComponent();
    }
}
