using System.Windows.Controls;

namespace AstroHybrid.App.Views;

public partial class GraphicsSettingsView : UserControl
{
    public GraphicsSettingsView()
    {
        InitializeComponent();
    }
}
