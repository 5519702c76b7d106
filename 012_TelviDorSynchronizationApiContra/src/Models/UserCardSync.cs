/*
 * User card record taken by IUserCardApiService; unlike the other models it does not derive from
 * SyncBase and declares its own id.
 */
using Newtonsoft.Json;


namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class UserCardSync
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("card_number")]
        public string CardNumber { get; set; }
        /// <summary>
        /// The expiry date is kept as a string, not a DateTime.
        /// </summary>
        [JsonProperty("expired_at")]
        public string ExpiredAt { get; set; }
        [JsonProperty("auto_withdrawal")]
        public bool AutoWithdrawal { get; set; }
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
    }
}
