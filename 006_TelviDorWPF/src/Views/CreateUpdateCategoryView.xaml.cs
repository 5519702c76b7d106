using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для CreateUpdateCategoryView.xaml
    /// </summary>
    public partial class CreateUpdateCategoryView 
    {
        /// <summary>
        /// Markup only; behaviour comes from the bound view model.
        /// </summary>
        public CreateUpdateCategoryView()
        {
            InitializeComponent();
        }
    }
}
