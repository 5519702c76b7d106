/*
 * Code-behind for a user control whose only logic is loading the element tree from its XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// MarkertPlaceGroupDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class MarkertPlaceGroupDetailView : UserControl
    {
        public MarkertPlaceGroupDetailView()
        {
            InitializeComponent();
        }
    }
}
