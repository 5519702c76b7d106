/*
 * Maps the snake_case JSON fields of an organization's legal record: tax id, legal name, address,
 * optional coordinates and VAT status.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.DTO
{
    public class OrganizationLegalInfo
    {
        [JsonProperty("inn")]
        public string Inn { get; set; }

        /// <summary>
        /// The JSON key legal_name binds to CompanyName.
        /// </summary>
        [JsonProperty("legal_name")]
        public string CompanyName { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("latitude")]
        public float? Latitude { get; set; }

        [JsonProperty("longitude")]
        public float? Longitude { get; set; }

        [JsonProperty("is_vat_payer")]
        public bool IsVatPayer { get; set; }
    }
}
