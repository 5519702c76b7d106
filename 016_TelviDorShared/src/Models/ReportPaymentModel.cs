/*
 * One row of the payment report: order identity and table, totals split into card, cash and
 * external, discounts, service, timestamps, workers, debt state and shift. The creator is carried
 * both as a Worker entity and as an id, the closer only as an id.
 */
using System;

using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    /// <summary>
    /// OrderType and IsCallCenter satisfy IHaveOrderTypeAndCallCenter.
    /// </summary>
    public class ReportPaymentModel : IHaveOrderTypeAndCallCenter
    {
        public int HallId { get; set; }

        /// <summary>
        /// TableModelId and WorkerShiftId are nullable, so a row may lack a table or a shift.
        /// </summary>
        public int? TableModelId { get; set; }

        public int OrderId { get; set; }

        public decimal Total { get; set; }

        public decimal WorkerTotal { get; set; }

        public OrderType OrderType { get; set; }

        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }

        public ExternalOrderType ExternalOrderType { get; set; }

        public decimal TotalCard { get; set; }

        public decimal TotalCash { get; set; }

        public decimal TotalExternal { get; set; }

        public decimal DiscountPercent { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal TotalDiscount { get; set; }

        public DateTime Created { get; set; }

        public DateTime Closed { get; set; }

        public string OrderNumber { get; set; }

        public Worker WorkerCreated { get; set; }

        public int? WorkerCreatedId { get; set; }

        public int? WorkeClosedId { get; set; }

        public bool IsCallCenter { get; set; }

        public decimal PayedTotal { get; set; }

        public decimal ServicePercentage { get; set; }
        public decimal ServiceTotal { get; set; }

        public bool Canceled { get; set; }

        public string TableTitle { get; set; }

        public bool HasDebt { get; set; }

        public bool FullyPayedDebt { get; set; }

        public int? WorkerShiftId { get; set; }
    }
}
