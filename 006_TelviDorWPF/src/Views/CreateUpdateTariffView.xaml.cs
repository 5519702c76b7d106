/*
 * Code-behind for a user control whose constructor only loads the elements its XAML declares.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// CreateUpdateTariffView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateUpdateTariffView : UserControl
    {
        public CreateUpdateTariffView()
        {
            InitializeComponent();
        }
    }
}
