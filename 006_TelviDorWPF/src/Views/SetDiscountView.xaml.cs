/*
 * Code-behind for a WPF user control that moves keyboard focus into the cash text box once the
 * control has loaded.
 */
using TelviDor.WPF.Controls;
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    public partial class SetDiscountView : UserControl {
        public SetDiscountView() {
            InitializeComponent();

            // Focus is set on Loaded, not in the constructor, because WPF cannot focus an element
            // before it is in the visual tree.
            Loaded += SetDiscountView_Loaded;
        }

        private void SetDiscountView_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            cashTextBox.Focus();
        }
    }
}
