/*
 * Provider payload: id, name, phone number, organization name, balance, deletion flag and creation
 * time, each mapped to its snake_case JSON key.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
   public class CallCenterProviderDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Held as decimal, so the balance keeps exact base-ten digits rather than binary floating
        /// point.
        /// </summary>
        [JsonProperty("balance")]
        public decimal Balance { get; set; }
        [JsonProperty("org_name")]
        public string OrganizationName { get; set; }
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }
}
