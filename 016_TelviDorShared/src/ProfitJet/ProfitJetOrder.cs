/*
 * Flat report row that joins a product and its category with prices, totals, counts, source and
 * supplier details and a date. It has no logic. OrdersCount is decimal while OrderItemsCount is
 * double, so combining them needs a conversion.
 */
using System;

namespace TelviDor.Shared.ProfitJet
{
    public class ProfitJetOrder
    {
        public string ProductTitle { get; set; }
        public int ProductId { get; set; }
        public string CategoryTitle { get; set; }
        public decimal OrderItemsTotal { get; set; }
        public decimal OrdersCount { get; set; }
        public decimal ProductSelfPrice { get; set; }
        public decimal ProductPrice { get; set; }
        public string SellSource { get; set; }
        public string Supplier { get; set; }
        public string ContractorName { get; set; }
        public string Identifier { get; set; }
        public string DocumentNumber { get; set; }
        public double OrderItemsCount { get; set; }
        public DateTime Date { get; set; }
    }
}
