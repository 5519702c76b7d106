/*
 * JSON payload for an activation exchange. Newtonsoft JsonProperty attributes map each property to
 * a fixed snake_case name. The C# names can therefore change freely, but changing a JSON name
 * breaks the other side of the exchange.
 */
using System;
using Newtonsoft.Json;

namespace TelviDor.Shared.Request
{
    public class ActivatorRequestModel
    {
        [JsonProperty("name")]
        public string OrgName { get; set; }

        [JsonProperty("organization_code")]
        public string OrganizationKey { get; set; }

        /// <summary>
        /// Several JSON names differ from their property names, as here and for OrganizationKey, so
        /// match fields by the attribute, not by the property.
        /// </summary>
        [JsonProperty("diller_code")]
        public string ManKey { get; set; }

        [JsonProperty("cpu")]
        public string CPUId { get; set; }

        [JsonProperty("bios")]
        public string BIOSId { get; set; }

        [JsonProperty("base_id")]
        public string BaseId { get; set; }

        [JsonProperty("point_type")]
        public string PointType { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("message")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Nullable, so a missing or null active_to value deserializes without error.
        /// </summary>
        [JsonProperty("active_to")]
        public DateTime? ActivatedTo { get; set; }

        [JsonProperty("anydesk_id")]
        public string AnyDesk { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
    }
}
