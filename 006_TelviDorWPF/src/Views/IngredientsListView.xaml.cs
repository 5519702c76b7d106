/*
 * Builds the ingredients list view from its markup; the code-behind holds no further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for IngredientsListView.xaml
    /// </summary>
    public partial class IngredientsListView : UserControl
    {
        public IngredientsListView()
        {
            InitializeComponent();
        }
    }
}
