namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportWorkersView.xaml
    /// </summary>
    public partial class ReportWorkersView
    {
        /// <summary>
        /// Builds the controls declared in ReportWorkersView.xaml; named elements are null before
        /// this.
        /// </summary>
        public ReportWorkersView()
        {
            InitializeComponent();
        }
    }
}
