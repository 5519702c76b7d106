using System.Windows.Controls;

namespace TelviDor.WPF.Views;
/// <summary>
/// Логика взаимодействия для WorkersListSearchingView.xaml
/// </summary>
public partial class WorkersListSearchingView : UserControl
{
    public WorkersListSearchingView()
    {
        // Loads the XAML layout; search behaviour lives in the bound view model.
        InitializeComponent();
    }
}
