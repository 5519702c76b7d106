namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for IncomesListView.xaml
    /// </summary>
    public partial class IncomesListView
    {
        /// <summary>
        /// InitializeComponent builds this view from XAML; call it before using named elements.
        /// </summary>
        public IncomesListView()
        {
            InitializeComponent();
        }
    }
}
