namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportPaymentView.xaml
    /// </summary>
    public partial class ReportPaymentView
    {
        /// <summary>
        /// Builds the controls declared in ReportPaymentView.xaml; named elements are null before
        /// this.
        /// </summary>
        public ReportPaymentView()
        {
            InitializeComponent();
        }
    }
}
