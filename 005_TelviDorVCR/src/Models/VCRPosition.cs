/*
 * One receipt line item serialized with Newtonsoft; quantity, amount, discount and VAT are whole
 * numbers.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models
{
    public class VCRPosition
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("barcode")]
        public string Barcode { get; set; }

        [JsonProperty("icps")]
        public string Icps { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("quantity")]
        public long Quantity { get; set; }

        [JsonProperty("amount")]
        public long Amount { get; set; }

        [JsonProperty("discount")]
        public long Discount { get; set; }

        [JsonProperty("vat_value")]
        public long VatValue { get; set; }

        [JsonProperty("packageCode")]
        public string PackageCode { get; set; }
        
        /// <summary>
        /// CalculatedVatValue and ProductId are kept out of the JSON and stay in-process only.
        /// </summary>
        [JsonIgnore]
        public long CalculatedVatValue { get; set; }
        
        [JsonIgnore]
        public int ProductId { get; set; }

        /// <summary>
        /// With no attribute, this goes out under its C# name, "OwnerType".
        /// </summary>
        public int OwnerType { get; set; } 
    }
}
