/*
 * Code-behind for the call-center report view; the constructor only loads its XAML.
 */
namespace TelviDor.WPF.Views
{
    public partial class CallCenterReportView
    {
        public CallCenterReportView()
        {
            InitializeComponent();
        }
    }
}
