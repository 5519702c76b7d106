/*
 * Fills a shift summary print layout from a ShiftOverallModel. It covers the open and close stamps
 * and users, payment and cash-flow totals, order counts by type, cancellations, and two category
 * lists. Before binding, each category in Categories and RemovedProducts gets a TotalStr computed
 * from its products. The lists are bound only after those display totals exist. The debt rows are
 * hidden when the shift has no debt activity.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.TelviDorView.Printer;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for ShiftOverallPrint.xaml
    /// </summary>
    public partial class ShiftOverallPrint : UserControl
    {
        public ShiftOverallPrint()
        {
            InitializeComponent();
        }

        public FlowDocument Initialize(ShiftOverallModel model)
        {
            CreatedDate.Text = model.Created.ToString("dd.MM.yyyy HH:mm");
            ClosedDate.Text = model.Closed.ToString("dd.MM.yyyy HH:mm");
            CreatedBy.Text = model.CreatedBy;
            ClosedBy.Text = model.ClosedBy;
            Cash.Text = model.TotalCash.FormatDecimal();
            Card.Text = model.TotalCard.FormatDecimal();
            Total.Text = model.Total.FormatDecimal();
            Debt.Text = model.Debt.FormatDecimal();
            PayedDebt.Text = model.PayedDebt.FormatDecimal();
            Income.Text = model.TotalIncome.FormatDecimal();
            Outcome.Text = model.TotalOutcome.FormatDecimal();
            TotalService.Text = model.TotalServicePercentage.FormatDecimal();
            TableOrdersCount.Text = $"{model.TableOrdersCount}";
            TakeAwayOrdersCount.Text = $"{model.TakeAwayOrdersCount}";
            DeliverOrdersCount.Text = $"{model.DeliverOrdersCount}";
            HallOrdersCount.Text = $"{model.HallOrdersCount}";
            TotalCancel.Text = model.TotalCancel.FormatDecimal();

            // TotalStr is written onto the model's own category objects. A category with no
            // products gets the literal "0" rather than a formatted zero. Products of 12.5 and 7.5
            // give the formatted value of 20.
            foreach (var category in model.Categories)
            {
                category.TotalStr = category.Products.Any() ? category.Products.Sum(x => x.Total).FormatDecimal() : "0";
            } 
            
            foreach (var category in model.RemovedProducts)
            {
                category.TotalStr = category.Products.Any() ? category.Products.Sum(x => x.Total).FormatDecimal() : "0";
            }

            RemovedItems.ItemsSource = model.RemovedProducts;
            Items.ItemsSource = model.Categories;

            // The debt values and their captions are collapsed only when debt and paid debt are
            // both exactly zero. If either is nonzero, all four stay visible.
            if(model.PayedDebt == decimal.Zero &&model.Debt == decimal.Zero)
            {
                Debt.Visibility = Visibility.Collapsed;
                PayedDebt.Visibility = Visibility.Collapsed;
                DebtTb.Visibility = Visibility.Collapsed;
                PayedDebtTb.Visibility = Visibility.Collapsed;
            }

            return fd;
        }

    }
}
