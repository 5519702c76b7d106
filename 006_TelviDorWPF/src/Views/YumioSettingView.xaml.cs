using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for YumioSettingView.xaml
    /// </summary>
    public partial class YumioSettingView
    {
        /// <summary>
        /// InitializeComponent must run before any named element from the markup is used.
        /// </summary>
        public YumioSettingView()
        {
            InitializeComponent();
        }
    }
}
