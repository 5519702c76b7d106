/*
 * Fills a report layout for one food point with its date range, name, categories and grand totals,
 * then returns the control's fd flow document.
 */
using System.Linq;
using System.Windows.Controls;
using TelviDor.WPF.Extenstions;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for FoodPointReportView.xaml
    /// </summary>
    public partial class FoodPointReportView : UserControl
    {
        public FoodPointReportView()
        {
            InitializeComponent();
        }

        public System.Windows.Documents.FlowDocument Initialize(FoodPointReportPrintModel model)
        {
            From.Text = model.From.ToString("dd.MM.yyyy HH:mm");
            To.Text = model.To.ToString("dd.MM.yyyy HH:mm");
            FoodPoint.Text = model.FoodPointGrouped.FoodPoint;
            Items.ItemsSource = model.FoodPointGrouped.Categories;
            // Only the categories under FoodPointGrouped are totalled, summing each product's
            // Total. Count is summed the same way on the next line before FormatDouble renders it.
            Total.Text = model.FoodPointGrouped.Categories.Sum(x => x.Products.Sum(z => z.Total)).FormatDecimal();
            TotalCount.Text = model.FoodPointGrouped.Categories.Sum(x => x.Products.Sum(z => z.Count)).FormatDouble();
            return fd;
        }
    }
}
