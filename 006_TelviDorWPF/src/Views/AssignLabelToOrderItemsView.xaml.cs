/*
 * Code-behind for the view that assigns labels to order items; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// AssignLabelToOrderItemsView.xaml 的交互逻辑
    /// </summary>
    public partial class AssignLabelToOrderItemsView : UserControl {
        public AssignLabelToOrderItemsView() {
            InitializeComponent();
        }
    }
}
