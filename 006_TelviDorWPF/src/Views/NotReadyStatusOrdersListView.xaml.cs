namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for NotReadyStatusOrdersListView.xaml
    /// </summary>
    public partial class NotReadyStatusOrdersListView
    {
        /// <summary>
        /// InitializeComponent loads the markup and assigns named elements; keep it first.
        /// </summary>
        public NotReadyStatusOrdersListView()
        {
            InitializeComponent();
        }
    }
}
