/*
 * One YesPos receipt line, serialized with Newtonsoft under PascalCase keys that match the
 * property names. Units, Amount, Price, Discount and VAT are whole numbers, and VatPercent is an
 * int.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosItem
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// The key differs from the property name: ICPS is written and read as "SPIC".
        /// </summary>
        [JsonProperty("SPIC")]
        public string ICPS { get; set; }

        [JsonProperty("Label")]
        public string Label { get; set; }

        [JsonProperty("Units")]
        public int Units { get; set; }

        [JsonProperty("PackageCode")]
        public string PackageCode { get; set; }

        [JsonProperty("Amount")]
        public long Amount { get; set; }

        [JsonProperty("Price")]
        public long Price { get; set; }

        [JsonProperty("Discount")]
        public long Discount { get; set; }

        [JsonProperty("VATPercent")]
        public int VatPercent { get; set; }

        [JsonProperty("VAT")]
        public long VAT { get; set; }
        
        [JsonProperty("OwnerType")]
        public int OwnerType { get; set; } 
        
        [JsonProperty("CommissionInfo")]
        public YesPosCommissionInfo CommissionInfo { get; set; }
    }
}
