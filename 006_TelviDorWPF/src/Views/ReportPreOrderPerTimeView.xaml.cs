/*
 * Code-behind for a user control whose constructor just loads the element tree from its XAML.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// ReportPreOrderPerTimeView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportPreOrderPerTimeView : UserControl
    {
        public ReportPreOrderPerTimeView()
        {
            InitializeComponent();
        }
    }
}
