/*
 * Filters for a paged orders report. It combines the inherited From/To range and paging fields
 * with integer filters for order type, workers, payment method, table, hall and product group. It
 * adds a status, text order and shift identifiers, and boolean switches such as fiscal-only,
 * discount, bonus and current-shift.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enumerations;

namespace Telvidor.Application.Contract.Model
{
    public class ReportOrderQuery : ReportPaginationQuery
    {
        public int OrderType { get; set; }

        public int WorkerCreatedId { get; set; }

        public int WorkerClosedId { get; set; }

        public int PaymentMethodId { get; set; }

        public ReportOrderStatus Status { get; set; }

        public int TableId { get; set; }

        public int HallId { get; set; }

        public int ProductGroupId { get; set; }

        public string OrderNumber { get; set; }

        /// <summary>
        /// The shift is given as a string here, while the other id filters in this query are int.
        /// </summary>
        public string ShiftId { get; set; }

        public bool EWPO { get; set; }

        public bool OnlyFiskal { get; set; }

        /// <summary>
        /// This is a separate property from the inherited SkipPagination flag.
        /// </summary>
        public bool IgnorePagination { get; set; }

        public bool OnlyCurrentShift { get; set; }

        public bool HasDiscount { get; set; }

        public bool HasBonus { get; set; }

        public ExternalOrderType ExternalOrderType { get; set; }
        
        public string ExternalName { get; set; }
    }
}
