/*
 * One payment toward an order, an integer payment method code and an amount, keyed to the order by
 * id.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class OrderPaymentSync : SyncBase
    {
        [JsonProperty("order")]
        public int OrderId { get; set; }
        [JsonProperty("payment_method")]
        public int PaymentMethod { get; set; }
        [JsonProperty("payment_amount")]
        public decimal PaymentAmount { get; set; }
    }
}
