namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateUpdateDeliverView.xaml
    /// </summary>
    public partial class CreateUpdateDeliverView
    {
        /// <summary>
        /// Builds the controls declared in CreateUpdateDeliverView.xaml; named elements are null
        /// before this.
        /// </summary>
        public CreateUpdateDeliverView()
        {
            InitializeComponent();
        }
    }
}
