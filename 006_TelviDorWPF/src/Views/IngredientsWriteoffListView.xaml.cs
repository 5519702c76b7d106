/*
 * Code-behind for the ingredient write-off list view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// IngredientsWriteoffListView.xaml 的交互逻辑
    /// </summary>
    public partial class IngredientsWriteoffListView : UserControl {
        public IngredientsWriteoffListView() {
            InitializeComponent();
        }
    }
}
