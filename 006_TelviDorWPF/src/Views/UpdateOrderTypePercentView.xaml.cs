/*
 * User control code-behind that only loads its XAML layout and adds no logic.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UpdateOrderTypePercentView.xaml
    /// </summary>
    public partial class UpdateOrderTypePercentView : UserControl
    {
        public UpdateOrderTypePercentView()
        {
            // Parses the paired XAML into elements.
            InitializeComponent();
        }
    }
}
