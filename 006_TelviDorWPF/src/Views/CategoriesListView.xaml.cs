using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CategoriesListView.xaml
    /// </summary>
    public partial class CategoriesListView 
    {
        /// <summary>
        /// Markup only; behaviour comes from the bound view model.
        /// </summary>
        public CategoriesListView()
        {
            InitializeComponent();
        }
    }
}
