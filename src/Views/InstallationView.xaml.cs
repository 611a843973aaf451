using System.Windows.Controls;

namespace AstroHybrid.App.Views;

public partial class InstallationView : UserControl
{
    public InstallationView()
    {
        InitializeComponent();
    }
}
