/*
 * Fills a category report print layout with the period bounds and category list. It returns the
 * document wrapped in an already completed task.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.TelviDorView.Printer;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for ReportByPerFoodPointPrintView.xaml
    /// </summary>
    public partial class ReportByPerFoodPointPrintView : UserControl
    {
        public ReportByPerFoodPointPrintView()
        {
            InitializeComponent();
        }

        public Task<FlowDocument> Initialize(CategoryReportPrintModel model)
        {
            From.Text = model.From.ToString("dd.MM.yyyy HH:mm");
            To.Text = model.To.ToString("dd.MM.yyyy HH:mm");
            Items.ItemsSource = model.Categories;
            // The grand totals are two-level sums: product totals and counts are summed within
            // each category, then across categories. For example, categories with product totals
            // 10+5 and 7 give 22.
            Total.Text = model.Categories.Sum(x => x.Products.Sum(z => z.Total)).FormatDecimal();
            TotalCount.Text = model.Categories.Sum(x => x.Products.Sum(z => z.Count)).FormatDouble();
            return Task.FromResult(fd);
        }
    }
}
