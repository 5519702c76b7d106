using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для WarehouseStateView.xaml
    /// </summary>
    public partial class WarehouseStateView : UserControl
    {
        public WarehouseStateView()
        {
            // Loads the XAML-defined layout; the view itself holds no logic.
            InitializeComponent();
        }
    }
}
