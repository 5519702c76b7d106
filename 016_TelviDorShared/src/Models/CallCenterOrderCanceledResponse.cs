/*
 * Reports that a call-center order was canceled, with its order number, online order id, optional
 * worker and external payment status.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Models
{
    public class CallCenterOrderCanceledResponse
    {
        /// <summary>
        /// Together with Version, lets a receiver recognise a repeated delivery of the same
        /// message.
        /// </summary>
        public Guid IdempotencyId { get; set; }
        public int Version { get; set; }
        public int? WorkerId { get; set; }
        public string OrderNumber { get; set; }
        public int OnlineOrderId { get; set; }

        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
    }
}
