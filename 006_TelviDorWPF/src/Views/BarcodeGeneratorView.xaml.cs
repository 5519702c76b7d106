/*
 * Code-behind for the barcode generator view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// BarcodeGeneratorView.xaml 的交互逻辑
    /// </summary>
    public partial class BarcodeGeneratorView : UserControl {
        public BarcodeGeneratorView() {
            InitializeComponent();
        }

    }
}
