/*
 * Code-behind for the user card update view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// UpdateUserCardView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateUserCardView : UserControl {
        public UpdateUserCardView() {
            InitializeComponent();
        }
    }
}
