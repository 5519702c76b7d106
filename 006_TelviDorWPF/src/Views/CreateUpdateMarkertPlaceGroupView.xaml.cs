/*
 * Code-behind for a user control whose only work is loading the elements declared in its XAML
 * markup.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateMarkertPlaceGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateMarkertPlaceGroupView : UserControl
    {
        public CreateUpdateMarkertPlaceGroupView()
        {
            InitializeComponent();
        }
    }
}
