/*
 * WPF user control code-behind whose constructor just loads its XAML markup.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    public partial class CreateUpdateInventoryDetailView : UserControl
    {
        public CreateUpdateInventoryDetailView()
        {
            InitializeComponent();
        }
    }
}
