/*
 * Code-behind for the unit types list view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// UnitTypesListView.xaml 的交互逻辑
    /// </summary>
    public partial class UnitTypesListView : UserControl {
        public UnitTypesListView() {
            InitializeComponent();
        }

    }
}
