/*
 * Stores one Quavono payment operation for an Order: ids on both sides, checkout and short links,
 * transaction data, status text, card type, an operation method and a Handled flag.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities
{
    public class QuavonoOrder : BaseEntity
    {
        public string EvnovikOrderId { get; set; }
        public string QuavonoOrderId { get; set; }

        public string CheckoutUrl { get; set; }
        public string ShortLink { get; set; }

        public string Transaction { get; set; }
        public DateTime PermormTime { get; set; }

        /// <summary>
        /// Status and PaymentSystem are free strings, not enums, so this type does not limit their
        /// values.
        /// </summary>
        public string Status { get; set; }
        public string PaymentSystem { get; set; }
        public int PaymentId { get; set; }
        public string CardType { get; set; }
        public string OTP { get; set; }

        public int OrderId { get; set; }
        public Order Order { get; set; }
        public QuavonoOperationMethod QuavonoMethod { get; set; }

        /// <summary>
        /// A plain flag; nothing in this type sets it.
        /// </summary>
        public bool Handled { get; set; }
    }
}
