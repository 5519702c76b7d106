namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CreateUpdateInventoryView.xaml
    /// </summary>
    public partial class CreateUpdateInventoryView
    {
        /// <summary>
        /// InitializeComponent must come first, since named XAML elements are assigned by it.
        /// </summary>
        public CreateUpdateInventoryView()
        {
            InitializeComponent();
        }
    }
}
