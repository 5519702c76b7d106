using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CustomerListView.xaml
    /// </summary>
    public partial class CustomerListView 
    {
        /// <summary>
        /// Markup only; behaviour comes from the bound view model.
        /// </summary>
        public CustomerListView()
        {
            InitializeComponent();
        }
    }
}
