/*
 * Code-behind that only loads the printer settings XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    public partial class BarсodePrinterSettingView : UserControl {
        public BarсodePrinterSettingView() {
            InitializeComponent();
        }
    }
}
