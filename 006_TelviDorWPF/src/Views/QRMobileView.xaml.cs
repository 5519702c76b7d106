using System.Windows.Controls;

namespace TelviDor.WPF.Views;

/// <summary>
/// Interaction logic for QRMobileView.xaml
/// </summary>
public partial class QRMobileView : UserControl
{
    public QRMobileView()
    {
        // Loads the XAML markup. Named elements exist only after this call.
        InitializeComponent();
    }
}
