namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for WarehouseRemainderView.xaml
    /// </summary>
    public partial class WarehouseRemainderView
    {
        /// <summary>
        /// InitializeComponent must come first so named XAML elements are assigned.
        /// </summary>
        public WarehouseRemainderView()
        {
            InitializeComponent();
        }
    }
}
