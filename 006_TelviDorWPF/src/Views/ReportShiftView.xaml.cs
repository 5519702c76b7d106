using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportShiftView.xaml
    /// </summary>
    public partial class ReportShiftView : UserControl
    {
        /// <summary>
        /// Shift report view; all behaviour lives in XAML and its DataContext.
        /// </summary>
        public ReportShiftView()
        {
            InitializeComponent();
        }
    }
}
