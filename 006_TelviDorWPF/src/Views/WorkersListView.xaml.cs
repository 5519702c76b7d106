using System.Windows.Controls;

namespace TelviDor.WPF.Views;

/// <summary>
/// Логика взаимодействия для WorkersListView.xaml
/// </summary>
public partial class WorkersListView : UserControl
{
    public WorkersListView()
    {
        // Loads the XAML layout; data comes from the bound view model.
        InitializeComponent();
    }
}
