/*
 * Code-behind for a user control whose only work is building its elements from XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// PreOrderSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class PreOrderSettingView : UserControl
    {
        public PreOrderSettingView()
        {
            InitializeComponent();
        }
    }
}
