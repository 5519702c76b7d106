using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для ProductsListView.xaml
    /// </summary>
    public partial class ProductsListView : UserControl
    {
        /// <summary>
        /// Has no code of its own; the list is defined in the XAML and its bindings.
        /// </summary>
        public ProductsListView()
        {
            this.InitializeComponent();
        }
    }
}
