/*
 * Full order record for synchronization, holding money totals, the workers who opened and closed
 * the order, its times, and optional links to a courier, customer, table, address, shift and
 * worker shift. Every property is bound to a snake_case JSON key by its attribute, and several C#
 * names differ from their keys, so a rename must keep the attribute string. No property is derived
 * here; each value, the totals included, is kept exactly as set.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class OrderSync : SyncBase
    {
        [JsonProperty("total")]
        public decimal Total { get; set; }

        [JsonProperty("total_discount")]
        public decimal TotalDiscount { get; set; }
        /// <summary>
        /// Written under paid_total, not under a key matching the property name.
        /// </summary>
        [JsonProperty("paid_total")]
        public decimal PayedTotal { get; set; }
        [JsonProperty("cashback")]
        public decimal Cashback { get; set; }
        [JsonProperty("change")]
        public decimal Change { get; set; }
        [JsonProperty("service_percentage")]
        public decimal ServicePercentage { get; set; }

        /// <summary>
        /// Both worker ids are nullable; Json.NET writes null for them by default when unset.
        /// </summary>
        [JsonProperty("worker_created")]
        public int? WorkerCreateId { get; set; }
        [JsonProperty("worker_closed")]
        public int? WorkerCloseId { get; set; }
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        /// <summary>
        /// Closed and the two delivery times below are nullable, so an open order or one without
        /// delivery can leave them unset.
        /// </summary>
        [JsonProperty("closed")]
        public DateTime? Closed { get; set; }

        [JsonProperty("courier")]
        public int? CourierId { get; set; }
        /// <summary>
        /// Keys delivery_start and delivery_end map to DeliverStart and DeliverEnd.
        /// </summary>
        [JsonProperty("delivery_start")]
        public DateTime? DeliverStart { get; set; }
        [JsonProperty("delivery_end")]
        public DateTime? DeliverEnd { get; set; }
        [JsonProperty("customer")]
        public int? CustomerId { get; set; }
        [JsonProperty("table")]
        public int? TableModelId { get; set; }
        [JsonProperty("customer_address")]
        public int? CustomerAddressId { get; set; }
        [JsonProperty("shift")]
        public int? ShiftId { get; set; }
        [JsonProperty("worker_shift")]
        public int? WorkerShiftId { get; set; }
        [JsonProperty("discount_percent")]
        public decimal DiscountPercent { get; set; }
        [JsonProperty("discount_amount")]
        public decimal DiscountAmount { get; set; }
        [JsonProperty("comment")]
        public string Comment { get; set; }
        [JsonProperty("order_number")]
        public string OrderNumber { get; set; }
        [JsonProperty("guest_count")]
        public int GuestCount { get; set; }
        /// <summary>
        /// Key sent_to_tax maps to SendedToTax.
        /// </summary>
        [JsonProperty("sent_to_tax")]
        public bool SendedToTax { get; set; }
        [JsonProperty("is_canceled")]
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Delivery price and its paid flag, the flag written under deliver_order_paid.
        /// </summary>
        [JsonProperty("deliver_price")]
        public decimal DeliverPrice { get; set; }
        [JsonProperty("deliver_order_paid")]
        public bool DeliverOrderPayed { get; set; }
        [JsonProperty("is_taken_by_customer")]
        public bool IsTakenByCustomer { get; set; }

        [JsonProperty("order_type")]
        public int OrderType { get; set; }

    }
}
