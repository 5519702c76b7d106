namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ProductGroupDetailView.xaml
    /// </summary>
    public partial class ProductGroupDetailView
    {
        /// <summary>
        /// InitializeComponent must run before any named element from the XAML is used.
        /// </summary>
        public ProductGroupDetailView()
        {
            InitializeComponent();
        }
    }
}
