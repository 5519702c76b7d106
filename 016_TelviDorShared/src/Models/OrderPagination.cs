/*
 * A page of ReportOrderV2 rows plus summary figures: counts of all, canceled, debt, fiscal and
 * personal orders, and totals for sales, personal orders, discounts and loyalty discounts.
 */
using TelviDor.Domain.Entities.DTO;

namespace TelviDor.Shared.Models
{
    public class OrderPagination : PaginationObject<ReportOrderV2>
    {
        public int OrdersCount { get; set; }
        public int CanceledCount { get; set; }
        public int DebtCount { get; set; }
        public int FiscalCount { get; set; }
        public decimal Total { get; set; }
        public decimal PersonalOrderTotal { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal TotalLoyaltyDiscountAmount { get; set; }
        public int PersonalOrdersCount { get; set; }
    }
}
