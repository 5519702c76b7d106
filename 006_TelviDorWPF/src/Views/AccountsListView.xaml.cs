using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for AccountsListView.xaml
    /// </summary>
    public partial class AccountsListView : UserControl
    {
        /// <summary>
        /// Builds the controls declared in XAML.
        /// </summary>
        public AccountsListView()
        {
            InitializeComponent();
        }
    }
}
