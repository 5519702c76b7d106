/*
 * WPF user control code-behind; the constructor only builds the visual tree declared in the
 * matching XAML, adding no behaviour.
 */
using System.Windows.Controls;
using TelviDor.Data.Schedule.DTOs.Reports.Responses.CashboxShift;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for CashboxShiftDetailView.xaml
    /// </summary>
    public partial class CashboxShiftDetailView : UserControl
    {
        public CashboxShiftDetailView()
        {
            InitializeComponent();
        }
        
    }
}
