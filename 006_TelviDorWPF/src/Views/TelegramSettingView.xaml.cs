using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for TelegramSettingView.xaml
    /// </summary>
    public partial class TelegramSettingView : UserControl
    {
        /// <summary>
        /// Loads the markup; this file sets no DataContext itself.
        /// </summary>
        public TelegramSettingView()
        {
            InitializeComponent();
        }
    }
}
