/*
 * Code-behind for a user control whose constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UpdateWorkerPercentSettingView.xaml
    /// </summary>
    public partial class UpdateWorkerPercentSettingView : UserControl
    {
        public UpdateWorkerPercentSettingView()
        {
            // Creates the elements declared in XAML.
            InitializeComponent();
        }
    }
}
