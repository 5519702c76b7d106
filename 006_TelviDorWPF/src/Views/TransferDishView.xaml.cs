/*
 * WPF user control code-behind: the constructor loads the XAML, and a button click handler empties
 * InputBox and gives it keyboard focus for fresh input.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for TransferDishView.xaml
    /// </summary>
    public partial class TransferDishView : UserControl
    {
        public TransferDishView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            InputBox.Clear();
            InputBox.Focus();
            InputBox.CaretIndex = 1;
        }
    }
}
