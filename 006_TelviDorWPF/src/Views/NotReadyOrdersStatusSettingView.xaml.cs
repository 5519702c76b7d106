namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for NotReadyOrdersStatusSettingView.xaml
    /// </summary>
    public partial class NotReadyOrdersStatusSettingView
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; named elements stay null until it runs.
        /// </summary>
        public NotReadyOrdersStatusSettingView()
        {
            InitializeComponent();
        }
    }
}
