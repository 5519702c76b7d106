/*
 * Code-behind for a user control whose constructor only loads its XAML-declared elements.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// PreOrderFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class PreOrderFilterView : UserControl
    {
        public PreOrderFilterView()
        {
            InitializeComponent();
        }
    }
}
