/*
 * One row of the payments report. It holds the entity paid for, the table, the payment method and
 * amount, the closing time and number, the closing worker and shift, the report payment type and
 * the external-order source.
 */
using System;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enumerations;

namespace TelviDor.Shared.Models
{
    public class PaymentDataDtoV2
    {
        public int EntityId { get; set; }
        /// <summary>
        /// EntityId and SearchEntityId are separate fields; nothing in this class ties one to the
        /// other.
        /// </summary>
        public int SearchEntityId { get; set; }
        public string TableTitle { get; set; }
        public int? TableModelId { get; set; }
        public int PaymentMethodId { get; set; }
        public string PaymentMethodTitle { get; set; }
        public decimal PaymentAmount { get; set; }
        /// <summary>
        /// Kept as a plain int here, unlike the OrderType enum in the other report models, so it
        /// must be cast before it is compared with enum values.
        /// </summary>
        public int OrderType { get; set; }
        public DateTime ClosedAt { get; set; }
        public string OrderNumber { get; set; }
        /// <summary>
        /// Null when no closing worker is recorded; WorkerClosedName pairs with it.
        /// </summary>
        public int? WorkeClosedId { get; set; }
        public int ShiftId { get; set; }
        public string WorkerClosedName { get; set; }
        public ReportPaymentType ReportPaymentType { get; set; }
        public ExternalOrderType ExternalOrderType { get; set; }
        public string ExternalName { get; set; }
        public bool IsCallCenter { get; set; }
    }
}
