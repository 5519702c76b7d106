/*
 * Holds order data as settable properties and is visible only within this assembly. It carries
 * restore, tax-sending, printing, online and aggregator flags, service and discount figures, an
 * item total, the external payment status and two closing timestamps.
 */
using System;
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Services
{
    internal class ValidatingOrder
    {
        public int Id { get; set; }

        public int? ProductGroupId { get; set; }

        public bool Restored { get; set; }

        public bool SendedToTax { get; set; }

        public bool Printed { get; set; }
        public decimal ServicePercentage { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal DiscountPercent { get; set; }

        public decimal ItemTotal { get; set; }

        public bool IsOnlineOrder { get; set; }
        public bool HasDeliveryAggregator { get; set; }

        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }

        public DateTime Closed { get; set; }
        public DateTime WorkerShiftClosedAt { get; set; }
    }
}
