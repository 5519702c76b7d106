using System.Windows.Controls;

namespace TelviDor.WPF.Views;

/// <summary>
/// Interaction logic for SearchProductModalView.xaml
/// </summary>
public partial class SearchProductModalView : UserControl
{
    public SearchProductModalView()
    {
        // Builds the controls from XAML. Named elements stay null until it runs.
        InitializeComponent();
    }
}
