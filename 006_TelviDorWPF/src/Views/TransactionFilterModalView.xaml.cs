/*
 * WPF user control code-behind with no handlers; the constructor only loads the control's XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for TransactionFilterModalView.xaml
    /// </summary>
    public partial class TransactionFilterModalView : UserControl
    {
        public TransactionFilterModalView()
        {
            InitializeComponent();
        }
    }
}
