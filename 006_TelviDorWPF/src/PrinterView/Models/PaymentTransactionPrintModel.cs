/*
 * Shapes payment transaction report rows for printing by grouping them into headers keyed by
 * creation time. Each header holds the title and amount of every row in its group. The income and
 * outcome totals are passed in by the caller and stored without being recomputed from the rows.
 */
using TelviDor.Shared.Models;
using TelviDor.WPF.Models.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.PrinterView.Models
{

    public class PaymentTransactionPrintModel
    {
        public DateTimeFilter DateTimeFilter { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalOutcome { get; set; }
        public IEnumerable<PaymentTransactionHeader> Collection { get; set; }

        public static PaymentTransactionPrintModel Build(
            IEnumerable<PaymentTransactionReport> paymentTransactionReports,
            DateTimeFilter dateTimeFilter,
            decimal totalIncome,
            decimal totalOucome
            )
        {
            // Rows are grouped by their exact CreatedAt value, so two rows a second apart get
            // separate headers. Headers keep the order in which their keys first appear. The query
            // is deferred, so it runs again each time Collection is enumerated.
            var cc = paymentTransactionReports.GroupBy(x => x.CreatedAt).Select(x => new PaymentTransactionHeader(
                x.Key,
                x.Select(f => new PaymentTransactionHeaderItems(f.PaymentTransactionCategoryItem.Title, f.Amount))
                )
            );

            return new PaymentTransactionPrintModel()
            {
                DateTimeFilter = dateTimeFilter,
                Collection = cc,
                TotalIncome = totalIncome,
                TotalOutcome = totalOucome
            };
        }
    }

    public class PaymentTransactionHeader
    {
        public PaymentTransactionHeader(DateTime date, IEnumerable<PaymentTransactionHeaderItems> items)
        {
            Date = date;
            Items = items;
        }

        public DateTime Date { get; set; }
        public IEnumerable<PaymentTransactionHeaderItems> Items { get; set; }
    }

    public class PaymentTransactionHeaderItems
    {
        public PaymentTransactionHeaderItems(string title, decimal amount)
        {
            Title = title;
            Amount = amount;
        }

        public string Title { get; set; }
        public decimal Amount { get; set; }
    }
}
