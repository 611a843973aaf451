using System.Windows.Controls;

namespace AstroHybrid.App.Views;

public partial class HomeView : UserControl
{
    public HomeView()
    {
        InitializeComponent();
    }
}
