namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateUpdateIncomeView.xaml
    /// </summary>
    public partial class CreateUpdateIncomeView
    {
        /// <summary>
        /// InitializeComponent loads the markup; named elements are null before this call.
        /// </summary>
        public CreateUpdateIncomeView()
        {
            InitializeComponent();
        }

    }
}
