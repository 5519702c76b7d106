/*
 * Code-behind for a WPF user control that merely loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    public partial class HallLayoutSettingView : UserControl
    {
        public HallLayoutSettingView()
        {
            InitializeComponent();
        }
    }
}
