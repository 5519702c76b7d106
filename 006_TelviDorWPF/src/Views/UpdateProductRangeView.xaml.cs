using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for UpdateProductRangeView.xaml
    /// </summary>
    public partial class UpdateProductRangeView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup; no code-behind logic beyond it.
        /// </summary>
        public UpdateProductRangeView()
        {
            InitializeComponent();
        }
    }
}
