namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for GlobalSettingView.xaml
    /// </summary>
    public partial class GlobalSettingView
    {
        /// <summary>
        /// Builds the controls declared in GlobalSettingView.xaml; named elements are null before
        /// this.
        /// </summary>
        public GlobalSettingView()
        {
            InitializeComponent();
        }
    }
}
