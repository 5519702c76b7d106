/*
 * Provider record with name, phone, organization name, balance and a deletion flag, each bound to
 * a snake_case JSON key.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class ProviderSync : SyncBase
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Kept as decimal, which avoids binary rounding of amounts.
        /// </summary>
        [JsonProperty("balance")]
        public decimal Balance { get; set; }

        [JsonProperty("organization_name")]
        public string OrganizationName { get; set; }

        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
    }
}
