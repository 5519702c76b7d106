/*
 * Code-behind for the unit type create/update form; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// CreateUpdateUnitTypeView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateUnitTypeView : UserControl {
        public CreateUpdateUnitTypeView() {
            InitializeComponent();
        }
    }
}
