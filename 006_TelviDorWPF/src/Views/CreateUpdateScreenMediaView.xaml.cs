/*
 * Code-behind for a user control that only builds the elements declared in its XAML file.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateScreenMediaView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateScreenMediaView : UserControl
    {
        public CreateUpdateScreenMediaView()
        {
            InitializeComponent();
        }
    }
}
