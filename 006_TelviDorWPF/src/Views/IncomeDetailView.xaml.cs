namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for IncomeDetailView.xaml
    /// </summary>
    public partial class IncomeDetailView
    {
        /// <summary>
        /// InitializeComponent must run before anything reads the named XAML elements.
        /// </summary>
        public IncomeDetailView()
        {
            InitializeComponent();
        }
    }
}
