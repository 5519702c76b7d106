/*
 * Code-behind for the user cards list view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views {
    /// <summary>
    /// UserCardsListView.xaml 的交互逻辑
    /// </summary>
    public partial class UserCardsListView : UserControl {
        public UserCardsListView() {
            InitializeComponent();
        }

    }
}
