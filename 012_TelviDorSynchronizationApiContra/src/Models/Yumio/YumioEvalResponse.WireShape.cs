/*
 * Describes the JSON reply Yumio returns for an order. Under a data envelope it echoes timing,
 * origin, destination, payment and prices, and adds the Yumio id, display id, stage, reason and
 * order distance. It is the read-side counterpart of YumioEvalRequest, using the same camelCase
 * keys but different types for several fields.
 */
using System.Text.Json.Serialization;
using TelviDor.Domain.Extensions;

namespace TelviDor.Synchronization.Api.Contracts.Models.Yumio
{
    public class YumioEvalResponse
    {
        [JsonPropertyName("data")]
        public YumioEvalResponseData Data { get; set; }
    }

    public class YumioEvalResponseData
    {
        [JsonPropertyName("timing")]
        public Timing Timing { get; set; }

        [JsonPropertyName("origin")]
        public RestAddress Origin { get; set; }

        [JsonPropertyName("destination")]
        public RestAddress Destination { get; set; }

        [JsonPropertyName("payment")]
        public OrderPayment Payment { get; set; }

        [JsonPropertyName("prices")]
        public Prices Prices { get; set; }

        [JsonPropertyName("comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Courier is read as a plain string, while YumioEvalRequest sends an object under the same
        /// courier key, so a JSON object here fails to deserialize.
        /// </summary>
        [JsonPropertyName("courier")]
        public string Courier { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("displayId")]
        public string DisplayId { get; set; }

        [JsonPropertyName("stage"), CustomEnum]
        public YumioOrderStages Stage { get; set; }

        /// <summary>
        /// Typed as object, so System.Text.Json keeps whatever reason JSON arrives as a JsonElement
        /// rather than in a fixed shape.
        /// </summary>
        [JsonPropertyName("reason")]
        public object Reason { get; set; }

        [JsonPropertyName("orderDistance")]
        public double OrderDistance { get; set; }
    }

    public class Timing
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("scheduled")]
        public string Scheduled { get; set; }
    }

    public class RestAddress
    {
        [JsonPropertyName("address")]
        public string Address { get; set; }

        [JsonPropertyName("entrance")]
        public string Entrance { get; set; }

        [JsonPropertyName("doorPhone")]
        public string DoorPhone { get; set; }

        [JsonPropertyName("apartment")]
        public string Apartment { get; set; }

        /// <summary>
        /// Nullable, so a null or missing floor stays null here, unlike the int floor on the
        /// request side.
        /// </summary>
        [JsonPropertyName("floor")]
        public int? Floor { get; set; }

        [JsonPropertyName("comment")]
        public string Comment { get; set; }

        [JsonPropertyName("client")]
        public ClientInfo Client { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }
    }

    public class ClientInfo
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("phone")]
        public string Phone { get; set; }
    }

    public class OrderPayment
    {
        [JsonPropertyName("type"), CustomEnum]
        public PaymentType Type { get; set; }

        /// <summary>
        /// Invoice is an int here but a long in YumioPayment, so invoices above 2,147,483,647 fail
        /// to read.
        /// </summary>
        [JsonPropertyName("invoice")]
        public int Invoice { get; set; }
    }

    /// <summary>
    /// Amounts are int, so a value above 2,147,483,647, which the long request fields allow, makes
    /// deserialization throw.
    /// </summary>
    public class Prices
    {
        [JsonPropertyName("total")]
        public int Total { get; set; }

        [JsonPropertyName("products")]
        public int Products { get; set; }

        [JsonPropertyName("deliveryFee")]
        public int DeliveryFee { get; set; }

        [JsonPropertyName("discounts")]
        public Discount[] Discounts { get; set; }
    }

    public class Discount
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("amount")]
        public int Amount { get; set; }
    }
}
