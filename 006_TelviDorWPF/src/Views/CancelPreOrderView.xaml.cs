using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CancelPreOrderView.xaml
    /// </summary>
    public partial class CancelPreOrderView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup; no other code-behind logic.
        /// </summary>
        public CancelPreOrderView()
        {
            InitializeComponent();
        }
    }
}
