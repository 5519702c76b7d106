/*
 * Code-behind for a user control whose constructor just loads its XAML-defined element tree.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateServiceView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateServiceView : UserControl
    {
        public CreateUpdateServiceView()
        {
            InitializeComponent();
        }
    }
}
