namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for VCRDeviceSettingView.xaml
    /// </summary>
    public partial class VCRDeviceSettingView
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements are unset until it returns.
        /// </summary>
        public VCRDeviceSettingView()
        {
            InitializeComponent();
        }
    }
}
