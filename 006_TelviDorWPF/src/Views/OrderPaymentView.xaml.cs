/*
 * Shrinks fonts in the payment view once, when the control first loads inside a narrow main
 * window. The constructor hooks Loaded, and the handler immediately unhooks itself. The handler
 * then sets fixed sizes on the currency buttons, the text blocks of the bottom and left info
 * panels, and the listed payment fields. Touch boundary feedback is also handled here.
 */
using TelviDor.WPF.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for OrderPaymentView.xaml
    /// </summary>
    public partial class OrderPaymentView : UserControl
    {
        public OrderPaymentView()
        {
            InitializeComponent();
            this.Loaded += OrderPaymentView_Loaded;
        }

        private void OrderPaymentView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the control re-enters the visual tree, so unhooking
            // makes the resize run only once.
            this.Loaded -= OrderPaymentView_Loaded;

            // The width is read only at load, so resizing the window later leaves the chosen sizes
            // unchanged.
            if (Application.Current.MainWindow.ActualWidth <= 1150)
            {
                var _medFons = int.Parse(Application.Current.Resources["Medium"].ToString());
                var _bigFons = int.Parse(Application.Current.Resources["Large"].ToString());
                var _smallFons = int.Parse(Application.Current.Resources["Small"].ToString());

                var buttons = CurrencyItems.FindAllControls<Button>();
                var textBoxes =BottomInfoControl.FindAllControls<TextBlock>();
                var leftInfoControlTextBlocks =LeftInfoControl.FindAllControls<TextBlock>();

                foreach (var button in buttons)
                {
                    button.FontSize = 14;
                }

                PaymentsListBox.FontSize = 18;
                NewOrderPaymentViewToPay.FontSize = 18;
                NewOrderPaymentViewToPayTotal.FontSize = 18;

                foreach (var text in textBoxes)
                {
                    text.FontSize = 18;
                }

                foreach (var text in leftInfoControlTextBlocks)
                {
                    text.FontSize = 18;
                }
            }
        }
        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled keeps touch panning past a scroll limit from moving the
            // enclosing window.
            e.Handled = true;
        }
    }
}
