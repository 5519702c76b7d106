/*
 * Code-behind for a user control with no logic of its own beyond building its elements from the
 * paired XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateMarkertPlaceCategoryView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateMarkertPlaceCategoryView : UserControl
    {
        public CreateUpdateMarkertPlaceCategoryView()
        {
            InitializeComponent();
        }
    }
}
