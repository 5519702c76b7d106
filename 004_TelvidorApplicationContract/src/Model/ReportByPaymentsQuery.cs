/*
 * Filters for a paged payments report. The From/To range and paging fields come from
 * ReportPaginationQuery; this type adds worker, order, shift, order-type, fiscal, payment-type and
 * external-order filters.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enumerations;

namespace Telvidor.Application.Contract.Model
{
    public class ReportByPaymentsQuery : ReportPaginationQuery
    {
        public bool ExcludeWorkerPersonalOrder { get; set; }

        public bool OnlyFiskal { get; set; }

        public int WorkerClosedId { get; set; }

        public string OrderNumber { get; set; }

        public string ShiftNumber { get; set; }

        public int OrderType { get; set; }

        public bool IgnoreDate { get; set; }

        public ReportPaymentType ReportPaymentType { get; set; }
        
        public ExternalOrderType ExternalOrderType { get; set; }
        
        public string ExternalName { get; set; }
    }
}
