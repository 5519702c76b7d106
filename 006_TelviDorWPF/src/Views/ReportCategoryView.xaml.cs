namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportCategoryView.xaml
    /// </summary>
    public partial class ReportCategoryView
    {
        /// <summary>
        /// Builds the controls declared in ReportCategoryView.xaml; named elements are null before
        /// this.
        /// </summary>
        public ReportCategoryView()
        {
            InitializeComponent();
        }
    }
}
