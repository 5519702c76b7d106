/*
 * Binds a snake_case JSON order and its items through Newtonsoft attributes. Two ignored computed
 * properties turn the raw order_type and payment_method strings into OrderType and PaymentType
 * values, and only the raw strings are serialized.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.Models
{
    public class CallCenterFoodPointOrder
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("customer_phone")]
        public string CustomerPhone { get; set; }

        [JsonProperty("customer_address")]
        public string CustomerAddress { get; set; }

        [JsonProperty("discount_percent")]
        public decimal DiscountPercent { get; set; }

        [JsonProperty("discount_amount")]
        public decimal DiscountAmount { get; set; }

        [JsonProperty("total")]
        public decimal Total { get; set; }
        [JsonProperty("comment")]
        public string Comment { get; set; }
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        /// <summary>
        /// Status stays a raw string and is not converted here.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("order_items")]
        public ICollection<CallCenterFoodPointOrderItem> OrderItems { get; set; }

        [JsonProperty("order_type")]
        public string OrderTypeStr { get; set; }

        [JsonProperty("order_number")]
        public string OrderNumber { get; set; }

        [JsonProperty("delivery_price")]
        public decimal DeliverPrice { get; set; }

        [JsonProperty("payment_method")]
        public string PaymentMethodStr { get; set; }

        [JsonProperty("send_tax_office")]
        public bool SendTax { get; set; }

        [JsonProperty("vat_total")]
        public decimal VATTotal { get; set; }

      

        /// <summary>
        /// The match is exact and case-sensitive: only "take_away" or "takeaway" give Takeaway, and
        /// anything else, including null, empty or "TakeAway", gives Delivery.
        /// </summary>
        [JsonIgnore]
        public OrderType OrderType => OrderTypeStr != "take_away" && OrderTypeStr != "takeaway"
            ? OrderType.Delivery
            : OrderType.Takeaway;

        /// <summary>
        /// Only the one exact, case-sensitive literal checked here maps to the card type; every
        /// other PaymentMethodStr, including null or empty, maps to Cash.
        /// </summary>
        [JsonIgnore]
        public PaymentType PaymentMethod => PaymentMethodStr != "payme" ? PaymentType.Cash : PaymentType.UzCard;

        [JsonProperty("location")]
        public CustomerAddressLocation CustomerAddressLocation { get; set; }



        [JsonProperty("to_door")]   
        public bool ToTheDoor { get; set; }

    }

}
