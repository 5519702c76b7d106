/*
 * Code-behind for the product coefficient report detail view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// ReportProductCoefficientDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportProductCoefficientDetailView : UserControl {
        public ReportProductCoefficientDetailView() {
            InitializeComponent();
        }
    }
}
