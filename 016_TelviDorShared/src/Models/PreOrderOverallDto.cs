/*
 * Summary of pre-orders: prepayments grouped by payment method, product lines for printing, the
 * pre-order count and a total.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class PreOrderOverallDto
    {
        public IEnumerable<ReportByPaymentMethod> PrePayments { get; set; }
        public IEnumerable<PreOrderProductPrintDto> Products { get; set; }
        public int PreOrdersCount { get; set; }
        public decimal Total { get; set; }
    }
}
