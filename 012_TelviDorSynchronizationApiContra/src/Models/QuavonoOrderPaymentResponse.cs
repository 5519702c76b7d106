using System;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Exactly one of Error or Data is expected to be filled.
    /// </summary>
    public class QuavonoPaymentResponse
    {
        /// <summary>
        /// Error в случае платежа подтвержденного по смс.
        /// </summary>
        public QuavonoErrorDetail Error { get; set; } 
        
        /// <summary>
        /// Success - в случае отправки кода подтвержденияя через смс.
        /// </summary>
        public QuavonoOrderPaymentSuccess Data { get; set; }
    }
    /// <summary>
    /// Snake-case names must match the payment service's JSON keys exactly.
    /// </summary>
    public class QuavonoOrderPaymentSuccess
    {
        /// <summary>
        /// Id платежа на стороне quavono.
        /// </summary>
        [JsonProperty("payment_id")]
        public int PaymentId { get; set; }
        
        /// <summary>
        /// Платёжная система.
        /// </summary>
        [JsonProperty("payment_system")]
        public string PaymentSystem { get; set; }

        /// <summary>
        /// Тип карты.
        /// </summary>
        [JsonProperty("card_type")]
        public string CardType { get; set; }

        /// <summary>
        /// Время оплаты.
        /// </summary>
        [JsonProperty("payment_time")]
        public DateTime PaymentTime { get; set; }
    }
}
