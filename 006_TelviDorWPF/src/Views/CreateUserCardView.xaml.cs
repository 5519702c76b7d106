/*
 * Guides card entry: the number box refuses input at 16 non-space characters and moves focus to
 * the expiry box, which adds a slash after two characters and moves focus on at five.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// Interaction logic for CreateUserCardView.xaml
    /// </summary>
    public partial class CreateUserCardView : UserControl {
        /// <summary>
        /// Set on each key press in the expiry box so the text-changed handler skips re-inserting
        /// the slash while the user deletes.
        /// </summary>
        private bool _backSpaceUsed;
        public CreateUserCardView() {
            InitializeComponent();
        }
        private void FocusElement_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            if (FocusElement.Text?.Replace(" ", "").Length == 16) {
                e.Handled = true;
            }
        }
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            if (ExpiredAt.Text.Length == 5) {
                e.Handled = true;
            }
        }

        private void ExpiredAt_TextChanged(object sender, TextChangedEventArgs e) {
            if (ExpiredAt.Text.Length == 3 && !_backSpaceUsed) {
                // Example: typing "122" becomes "12/2", with the caret placed after the slash.
                ExpiredAt.Text = Regex.Replace(ExpiredAt.Text, @"(\w{2})(\w)", @"$1/$2");
                ExpiredAt.CaretIndex = 4;
            }
            if (ExpiredAt.Text.Length == 5) {
                Title.Focus();
            }
        }

        private void FocusElement_TextChanged(object sender, TextChangedEventArgs e) {
            if (FocusElement.Text?.Replace(" ", "").Length == 16) {
                ExpiredAt.Focus();
            }
        }

        private void ExpiredAt_PreviewKeyDown(object sender, KeyEventArgs e) {
            _backSpaceUsed = e.Key == Key.Back;
            // On "12/2", removing the slash gives "122" with the caret at 3, so the Backspace then
            // deletes the trailing "2", leaving "12".
            if (e.Key == Key.Back && ExpiredAt.Text.Length == 4) {

                ExpiredAt.Text = ExpiredAt.Text.Replace("/", "");
                ExpiredAt.CaretIndex = 3;
            }
        }
    }
}
