/*
 * Marking-validation request holding the owner TIN, a refund flag and products, each with a
 * product code, package code, decimal amount and mark ids. Its attributes come from
 * System.Text.Json, so these JSON names and the Refund converter take effect only with that
 * serializer; Newtonsoft ignores them.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using TelviDor.VCR.JsonConverters;

namespace TelviDor.VCR.Models
{
    public class ValidateMarkProductDto
    {
        [JsonPropertyName("ownerTin")]
        public string OwnerTin { get; set; }
        
        /// <summary>
        /// True if returning a product
        /// </summary>
        [JsonConverter(typeof(BoolFlexibleJsonConverter))]
        [JsonPropertyName("refund")]
        public bool Refund { get; set; }

        [JsonPropertyName("products")]
        public IEnumerable<ValidateMarkProducElementDto> Products { get; set; }
    }
    
    public class ValidateMarkProducElementDto
    {
        [JsonPropertyName("productCode")]
        public string ProductCode { get; set; }

        [JsonPropertyName("packageCode")]
        public string PackageCode { get; set; }
        
        [JsonPropertyName("amount")]
        public decimal Amount { get; set; }

        [JsonPropertyName("kmIds")]
        public IEnumerable<string> KmIds { get; set; }
    }
}
