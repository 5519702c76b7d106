using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for YumioEvalView.xaml
    /// </summary>
    public partial class YumioEvalView
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements are null until it runs.
        /// </summary>
        public YumioEvalView()
        {
            InitializeComponent();
        }
    }
}
