/*
 * Code-behind for a UserControl laid out in XAML, whose one handler moves keyboard focus to the QR
 * code text box when a radio button is checked.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для EvnovikLoyaltyLookupModalView.xaml
    /// </summary>
    public partial class EvnovikLoyaltyLookupModalView : UserControl
    {
        public EvnovikLoyaltyLookupModalView()
        {
            InitializeComponent();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Focusing the text box here lets keystrokes go straight into it without a further
            // click.
            QrCodeTextBox.Focus();
        }
    }
}
