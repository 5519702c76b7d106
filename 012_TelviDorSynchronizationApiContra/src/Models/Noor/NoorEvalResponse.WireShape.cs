/*
 * Describes the JSON reply to a Noor evaluation or order query, as read by System.Text.Json. A
 * data envelope holds the outcome, the failure reasons, the expiry and the order property tree,
 * which covers timing, origin, destination, payment, discount, preparation and rider. Each JSON
 * key is bound through JsonPropertyName, and keys without a matching property are skipped under
 * the default deserializer settings. Enum-valued fields carry the CustomEnum marker from
 * TelviDor.Domain.Extensions.
 */
using System;
using System.Text.Json.Serialization;
using TelviDor.Domain.Extensions;

namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    /// <summary>
    /// Top-level envelope: everything sits under the data key, so a reply without it leaves Data
    /// null.
    /// </summary>
    public class NoorEvalResponse
    {
        [JsonPropertyName("data")] public NoorEvalResponseData Data { get; set; }
    }

    public class NoorEvalResponseData
    {
        /// <summary>
        /// Nullable, so a missing or null expires_at stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("expires_at")] public DateTime? ExpiresAt { get; set; }
        [JsonPropertyName("property")] public NoorOrderProperty Property { get; set; }
        [JsonPropertyName("failure_reasons")] public NoorFailedProperties FailedProperties { get; set; }
        /// <summary>
        /// A missing success key leaves false, the bool default.
        /// </summary>
        [JsonPropertyName("success")] public bool Success { get; set; }
        /// <summary>
        /// The four JsonIgnore timestamps are neither read from nor written to JSON; they stay
        /// default(DateTime), which is 0001-01-01, until code sets them.
        /// </summary>
        [JsonIgnore] public DateTime OrderReceivedDateTime { get; set; }
        [JsonIgnore] public DateTime ExpectedDeliveryDateTime { get; set; }
        [JsonIgnore] public DateTime OrderPreparedDateTime { get; set; }
        [JsonIgnore] public DateTime OrderDeliveredDateTime { get; set; }
        [JsonPropertyName("cursor")] public string Cursor { get; set; }
       
    }
    

    public class NoorFailedProperties
    {
        /// <summary>
        /// Maps the delivery_distance array into Message; failure reasons under any other key are
        /// not kept.
        /// </summary>
        [JsonPropertyName("delivery_distance")] public string[] Message { get; set; }
    }

    /// <summary>
    /// Amounts in Payment are strings, while Discount.Amount is a long and Distance is a double, so
    /// arithmetic on fees needs parsing first.
    /// </summary>
    public class NoorOrderProperty
    {
        [JsonPropertyName("id")] public string Id { get; set; }
        [JsonPropertyName("customer_id")] public string CustomerId { get; set; }
        [JsonPropertyName("clickable")] public bool Clickable { get; set; }
        [JsonPropertyName("state")] public string State { get; set; }
        [JsonPropertyName("real_money_available")] public bool RealMoneyAvailable { get; set; }
        [JsonPropertyName("is_editable")] public bool IsEditable { get; set; }
        /// <summary>
        /// An array holding one entry for each method value in state_info.
        /// </summary>
        [JsonPropertyName("state_info")] public NoorEvalResponseStateInfo[] StateInfo { get; set; }
        [JsonPropertyName("display_id")] public string DisplayId { get; set; }
        [JsonPropertyName("type")] public string DeliveryType { get; set; }
        [JsonPropertyName("timing")] public NoorEvalResponseTiming Timing { get; set; }
        [JsonPropertyName("origin")] public NoorOriginInfo OriginInfo { get; set; }
        [JsonPropertyName("destination")] public NoorEvalResponseDestination Destination { get; set; }
        /// <summary>
        /// Kept as text; no duration parsing happens here.
        /// </summary>
        [JsonPropertyName("estimated_pickup_duration")] public string EstimatedPickupDuration { get; set; }
        [JsonPropertyName("payment")] public NoorPaymentInfo Payment { get; set; }
        [JsonPropertyName("discount")] public NoorDiscount Discount { get; set; }
        [JsonPropertyName("preparation")] public NoorOrderPreparationInfo Preparation { get; set; }
        [JsonPropertyName("delivery_img")] public string DeliveryImg { get; set; }
        [JsonPropertyName("pickup_img")] public string PickupImg { get; set; }
        [JsonPropertyName("direct")] public bool Direct { get; set; }
        [JsonPropertyName("delay_message")] public string DelayMessage { get; set; }
        [JsonPropertyName("delay_duration")] public string DelayDuration { get; set; }
        /// <summary>
        /// A JSON null here fails to deserialize because double is not nullable; a missing key
        /// leaves 0.
        /// </summary>
        [JsonPropertyName("distance")] public double Distance { get; set; }
        [JsonPropertyName("rider")] public rider Rider { get; set; }
        [JsonPropertyName("cancel_messages")] public cancel_messages cancel_messages { get; set; }
        [JsonPropertyName("status")] public string Status { get; set; }
        [JsonPropertyName("cancel_reason")] public string cancel_reason { get; set; }
    }

    public class NoorEvalResponseStateInfo
    {
        /// <summary>
        /// Reads the method key through the CustomEnum marker into StateInfoMethod;
        /// NoorEvalResponseStateInfoMethod binds the same key as a plain string.
        /// </summary>
        [JsonPropertyName("method"), CustomEnum]
        public StateInfoMethod StateInfoMethod { get; set; }
    }


    public class NoorEvalResponseTiming
    {
        [JsonPropertyName("type"), CustomEnum] public TimingType TimingType { get; set; }
        /// <summary>
        /// Scheduled stays a string, so any date format it carries is left to the caller.
        /// </summary>
        [JsonPropertyName("scheduled")] public string Scheduled { get; set; }
    }

    public class NoorOriginInfo
    {
        [JsonPropertyName("id")] public string Id { get; set; }
        [JsonPropertyName("public_name")] public string PublicName { get; set; }
        [JsonPropertyName("name")] public string Name { get; set; }
        [JsonPropertyName("coordinates")] public PhoneCoordinates Coordinates { get; set; }
    }

    /// <summary>
    /// Non-nullable coordinates: an absent lat or lon reads as 0, and a JSON null throws during
    /// deserialization.
    /// </summary>
    public class PhoneCoordinates
    {
        [JsonPropertyName("lat")] public double Lat { get; set; }
        [JsonPropertyName("lon")] public double Lon { get; set; }
    }

    public class NoorDestinationAddress
    {
        [JsonPropertyName("label")] public string Label { get; set; }

        [JsonPropertyName("additional_details")]
        public string[] AdditionalDetails { get; set; }
    }

    public class NoorDestinationClient
    {
        [JsonPropertyName("id")] public string Id { get; set; }
        [JsonPropertyName("phone_number")] public string Phone { get; set; }
        [JsonPropertyName("name")] public string Name { get; set; }
        [JsonPropertyName("email")] public string Email { get; set; }
    }

    /// <summary>
    /// Nullable coordinates, unlike PhoneCoordinates, so a null or missing lat or lon stays null
    /// and an absent point can be told apart from 0,0.
    /// </summary>
    public class NoorDestinationLatlong
    {
        [JsonPropertyName("lat")] public double? Lat { get; set; }
        [JsonPropertyName("lon")] public double? Lon { get; set; }
    }

    public class NoorPaymentInfo
    {
        [JsonPropertyName("virtual_pan")] public string VirtualPan { get; set; }
        [JsonPropertyName("option"), CustomEnum] public PaymnetOption Option { get; set; }
        [JsonPropertyName("currency")] public string Currency { get; set; }

        [JsonPropertyName("currency_symbol")] public string CurrencySymbol { get; set; }

        /// <summary>
        /// The money fields are kept as the strings received, with no numeric parsing in this type.
        /// </summary>
        [JsonPropertyName("products_total")] public string ProductsTotal { get; set; }
        [JsonPropertyName("delivery_fees")] public string DeliveryFees { get; set; }

        [JsonPropertyName("shop_service_fee")] public string ShopServiceFee { get; set; }

        [JsonPropertyName("order_total")] public string OrderTotal { get; set; }

        [JsonPropertyName("order_payable_amount")] public string OrderPayableAmount { get; set; }
        [JsonPropertyName("tax_rate")] public string TaxRate { get; set; }
        [JsonPropertyName("shop_payment")] public string ShopPayment { get; set; }
        [JsonPropertyName("is_paid")] public bool IsPaid { get; set; }
    }

    public class NoorDiscount
    {
        [JsonPropertyName("title")] public string Title { get; set; }
        [JsonPropertyName("amount")] public long Amount { get; set; }
    }

    public class NoorOrderPreparationInfo
    {
        [JsonPropertyName("preparation_prompt")]
        public string PreparationPrompt { get; set; }

        /// <summary>
        /// HasImg is a string rather than a bool, so it keeps whatever text the reply sends.
        /// </summary>
        [JsonPropertyName("has_img")] public string HasImg { get; set; }
    }

    public class NoorEvalResponseStateInfoMethod
    {
        [JsonPropertyName("method")] public string Method { get; set; }
    }

    public class NoorEvalResponseDestination
    {
        [JsonPropertyName("address")] public NoorDestinationAddress Address { get; set; }
        [JsonPropertyName("client")] public NoorDestinationClient Client { get; set; }
        [JsonPropertyName("latlong_coordinates")] public NoorDestinationLatlong LatlongCoordinates { get; set; }
        [JsonPropertyName("details")] public string Details { get; set; }
    }

    /// <summary>
    /// Wraps the items array of cancel messages found under the cancel_messages key.
    /// </summary>
    public class cancel_messages
    {
        [JsonPropertyName("items")] public string[] items { get; set; }
    }

    /// <summary>
    /// Only the rider id is bound; any other rider fields are skipped.
    /// </summary>
    public class rider
    {
        [JsonPropertyName("id")] public string Id { get; set; }
    }
}
