namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportByProductsPerDayOfWeeksView.xaml
    /// </summary>
    public partial class ReportByProductsPerDayOfWeeksView
    {
        /// <summary>
        /// InitializeComponent loads the XAML; nothing should touch named elements before it.
        /// </summary>
        public ReportByProductsPerDayOfWeeksView()
        {
            InitializeComponent();
        }
    }
}
