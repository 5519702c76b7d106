namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for BaseSettingView.xaml
    /// </summary>
    public partial class BaseSettingView
    {
        /// <summary>
        /// Builds the controls declared in BaseSettingView.xaml; named elements are null before
        /// this.
        /// </summary>
        public BaseSettingView()
        {
            InitializeComponent();
        }
    }
}
