using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UpdatePayedDebtView.xaml
    /// </summary>
    public partial class UpdatePayedDebtView : UserControl
    {
        /// <summary>
        /// Loads the markup; this file sets no DataContext itself.
        /// </summary>
        public UpdatePayedDebtView()
        {
            InitializeComponent();
        }
    }
}
