/*
 * Binds a food point from JSON; Title and IsCallCenter are derived from the bound fields.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class FoodPoint
    {
        public int Id { get; set; }

        [JsonProperty("org_name")] public string OrganizationName { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// A null part counts as empty, which leaves a trailing or leading space.
        /// </summary>
        [JsonIgnore]
        public string Title => OrganizationName + " " + Address;

        [JsonProperty("connect_status")]
        public bool Connected { get; set; }

        [JsonProperty("org_type")]
        public string OrgType { get; set; }

        [JsonProperty("activation_key")]
        public string ActivationKey { get; set; }

        /// <summary>
        /// The match on "call_center" is exact and case-sensitive. It has no JsonIgnore, so it is
        /// written on serialization.
        /// </summary>
        public bool IsCallCenter => OrgType == "call_center";
    }
}
