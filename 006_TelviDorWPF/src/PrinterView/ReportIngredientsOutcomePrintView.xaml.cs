/*
 * Binds the ingredient outcome rows to a print layout and shows the filter's date range, then
 * returns the control's fd flow document.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.PrinterView.Models;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for ReportIngredientsOutcomePrintView.xaml
    /// </summary>
    public partial class ReportIngredientsOutcomePrintView : UserControl
    {
        public ReportIngredientsOutcomePrintView()
        {
            InitializeComponent();
        }

        public FlowDocument Initialize(ReportIngredeintPrint reportIngredeintPrint)
        {
            Items.ItemsSource = reportIngredeintPrint.Items;
            // The format keeps only day, month and year, so any time of day in the filter dates is
            // left off the printout.
            From.Text = reportIngredeintPrint.DateTimeFilter.FromDate.ToString("dd.MM.yyyy");
            To.Text = reportIngredeintPrint.DateTimeFilter.ToDate.ToString("dd.MM.yyyy");
            return fd;
        }
    }
}
