using TelviDor.WPF.ViewModels;
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

/// <summary>
/// Логика взаимодействия для CreateUpdateWorkerView.xaml
/// </summary>
public partial class CreateUpdateWorkerView : UserControl
{
    public CreateUpdateWorkerView()
    {
        // Loads the XAML layout; the same view serves both creating and updating a worker.
        InitializeComponent();
    }
}
