using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for RecipesListView.xaml
    /// </summary>
    public partial class RecipesListView : UserControl
    {
        /// <summary>
        /// Plain list view; its behaviour comes from XAML bindings to its DataContext.
        /// </summary>
        public RecipesListView()
        {
            InitializeComponent();
        }
    }
}
