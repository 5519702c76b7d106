/*
 * Code-behind for a user control that does nothing but build its elements from XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// PreOrderNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class PreOrderNotificationView : UserControl
    {
        public PreOrderNotificationView()
        {
            InitializeComponent();
        }
    }
}
