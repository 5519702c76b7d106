/*
 * Describes the JSON body sent to Yumio to evaluate, create or update an order. It carries timing,
 * origin and destination stops with client contact, payment, prices with discounts, a comment, the
 * courier and a cancel reason. Keys are fixed by JsonPropertyName and are mostly camelCase, with
 * cancel_reason in snake case. Almost every property is init-only, so a request is filled in once
 * through an object initializer and not changed afterwards.
 */
using System;
using System.Text.Json.Serialization;
using TelviDor.Domain.Extensions;

namespace TelviDor.Synchronization.Api.Contracts.Models.Yumio
{
    /// <summary>
    /// The same type is passed to EvaluateYumioOrder, CreateYumioOrder and UpdateYumioOrder in
    /// IYumioApiService.
    /// </summary>
    public class YumioEvalRequest
    {
        [JsonPropertyName("timing")]
        public YumioTiming Timing { get; init; }

        [JsonPropertyName("origin")]
        public YumioOrigin Origin { get; init; }

        [JsonPropertyName("destination")]
        public YumioDestination Destination { get; init; }

        [JsonPropertyName("payment")]
        public YumioPayment Payment { get; init; }

        [JsonPropertyName("prices")]
        public YumioPrices Prices { get; init; }

        [JsonPropertyName("comment")]
        public string Comment { get; init; }
        
        [JsonPropertyName("courier")] 
        public YumioCourier Courier { get; init; }

        /// <summary>
        /// Serialized with its snake_case key, unlike the camelCase keys used elsewhere in this
        /// request.
        /// </summary>
        [JsonPropertyName("cancel_reason")]
        public string CancelReason { get; init; }
    }

    public class YumioTiming
    {
        [JsonPropertyName("type")]
        public string Type { get; init; }

        [JsonPropertyName("scheduled")]
        public string Scheduled { get; init; }
    }

    public class YumioOrigin
    {
        [JsonPropertyName("address")]
        public string Address { get; init; }

        [JsonPropertyName("entrance")]
        public string Entrance { get; init; }

        [JsonPropertyName("doorPhone")]
        public string DoorPhone { get; init; }

        [JsonPropertyName("apartment")]
        public string Apartment { get; init; }

        /// <summary>
        /// Floor is a non-nullable int, so under default settings an unknown floor is sent as 0
        /// rather than omitted or null.
        /// </summary>
        [JsonPropertyName("floor")]
        public int Floor { get; init; }

        [JsonPropertyName("comment")]
        public string Comment { get; init; }

        [JsonPropertyName("id")]
        public string Id { get; init; }
        
        [JsonPropertyName("client")] 
        public YumioClientInfo Client { get; init; }
    }

    /// <summary>
    /// Has the same fields and keys as YumioOrigin but is a separate type, so one cannot be
    /// assigned to the other.
    /// </summary>
    public class YumioDestination
    {
        [JsonPropertyName("address")]
        public string Address { get; init; }

        [JsonPropertyName("entrance")]
        public string Entrance { get; init; }

        [JsonPropertyName("doorPhone")]
        public string DoorPhone { get; init; }

        [JsonPropertyName("apartment")]
        public string Apartment { get; init; }

        [JsonPropertyName("floor")]
        public int Floor { get; init; }

        [JsonPropertyName("comment")]
        public string Comment { get; init; }

        [JsonPropertyName("id")]
        public string Id { get; init; }
        
        [JsonPropertyName("client")] 
        public YumioClientInfo Client { get; init; }

    }
    
    
    /// <summary>
    /// Uses set rather than init, so unlike the rest of the request its fields can change after
    /// construction.
    /// </summary>
    public class YumioClientInfo
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
        
        [JsonPropertyName("phone")]
        public string Phone { get; set; }
    }
   

    public class YumioPayment
    {
        /// <summary>
        /// Converted through EnumJsonConverter&lt;YumioPaymentTypes&gt; rather than the default
        /// numeric enum handling.
        /// </summary>
        [JsonPropertyName("type")]
        [JsonConverter(typeof(EnumJsonConverter<YumioPaymentTypes>))]
        public YumioPaymentTypes PaymentType { get; init; }

        /// <summary>
        /// Invoice is a long, matching the long amounts in YumioPrices.
        /// </summary>
        [JsonPropertyName("invoice")]
        public long Invoice { get; init; }
    }
    
    /// <summary>
    /// Member order fixes the numbers Cash = 0 through Uzum = 4, so inserting a member shifts the
    /// values of every member after it; each member also carries a lowercase JsonPropertyName.
    /// </summary>
    public enum YumioPaymentTypes
    {
        [JsonPropertyName("cash")]
        Cash,

        [JsonPropertyName("cashless")]
        Cashless,

        [JsonPropertyName("paycom")]
        Paycom,

        [JsonPropertyName("click")]
        Click,
        
        [JsonPropertyName("uzum")]
        Uzum,
    }

    /// <summary>
    /// All amounts are long; YumioEvalResponse.Prices reads the same keys back as int.
    /// </summary>
    public class YumioPrices
    {
        [JsonPropertyName("total")]
        public long Total { get; init; }

        [JsonPropertyName("products")]
        public long Products { get; init; }

        [JsonPropertyName("deliveryFee")]
        public long DeliveryFee { get; init; }

        [JsonPropertyName("discounts")]
        public YumioDiscount[] Discounts { get; init; }
    }

    public class YumioDiscount
    {
        [JsonPropertyName("type")]
        public string Type { get; init; }

        [JsonPropertyName("amount")]
        public long Amount { get; init; }
    }

    public class YumioCourier
    {
        [JsonPropertyName("name")]
        public string Name { get; init; }

        [JsonPropertyName("phoneNumber")]
        public string PhoneNumber { get; init; }

        [JsonPropertyName("type")]
        public string Type { get; init; }

        [JsonPropertyName("numberPlate")]
        public string NumberPlate { get; init; }
    }
}
