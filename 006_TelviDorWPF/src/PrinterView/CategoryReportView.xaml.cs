/*
 * Fills a category report print layout with its date range, the category list and grand totals,
 * then returns the control's fd flow document.
 */
using System.Linq;
using System.Windows.Controls;
using TelviDor.WPF.Extenstions;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for CategoryReportView.xaml
    /// </summary>
    public partial class CategoryReportView : UserControl
    {
        public CategoryReportView()
        {
            InitializeComponent();
        }


        public System.Windows.Documents.FlowDocument Initialize(CategoryReportPrintModel model)
        {
            From.Text = model.From.ToString("dd.MM.yyyy HH:mm");
            To.Text = model.To.ToString("dd.MM.yyyy HH:mm");
            Items.ItemsSource = model.Categories;
            // The grand total adds every product's Total across all categories, so products of 10
            // and 5.5 give 15.5. An empty category list gives zero.
            Total.Text = model.Categories.Sum(x => x.Products.Sum(z => z.Total)).FormatDecimal();
            TotalCount.Text = model.Categories.Sum(x => x.Products.Sum(z => z.Count)).FormatDouble();
            return fd;
        }
    }
}
