/*
 * Code-behind for a user control that does nothing beyond building its elements from the XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// ManageServiceItemInvervalView.xaml 的交互逻辑
    /// </summary>
    public partial class ManageServiceItemInvervalView : UserControl
    {
        public ManageServiceItemInvervalView()
        {
            InitializeComponent();
        }
    }
}
