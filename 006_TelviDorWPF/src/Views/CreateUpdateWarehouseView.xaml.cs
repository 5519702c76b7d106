/*
 * WPF user control code-behind; all layout and bindings live in the XAML, which the constructor
 * loads.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateUpdateWarehouseView.xaml
    /// </summary>
    public partial class CreateUpdateWarehouseView : UserControl
    {
        public CreateUpdateWarehouseView()
        {
            InitializeComponent();
        }
    }
}
