/*
 * One line item in EPosParam.Items. Discount, Price, Amount and VAT are whole-number longs, while
 * Units, Other and OwnerType are ints that send 0 when unset.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.EPOS
{
    public class EposPosition
    {
        [JsonProperty("discount")]
        public long Discount { get; set; }

        [JsonProperty("price")]
        public long Price { get; set; }

        [JsonProperty("barcode")]
        public string Barcode { get; set; }

        [JsonProperty("amount")]
        public long Amount { get; set; }

        /// <summary>
        /// Stored separately from VAT, and nothing here derives either value from the other, so the
        /// caller has to keep the percent and the amount consistent.
        /// </summary>
        [JsonProperty("vatPercent")]
        public long VatPercent { get; set; }

        [JsonProperty("vat")]
        public long VAT { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("classCode")]
        public string ClassCode { get; set; }

        [JsonProperty("units")]
        public int Units { get; set; }

        [JsonProperty("commissionTIN")]
        public string CommissionTIN { get; set; }

        [JsonProperty("other")]
        public int Other { get; set; }

        [JsonProperty("ownerType")]
        public int OwnerType { get; set; }

        [JsonProperty("packageCode")]
        public string PackageCode { get; set; }
    }
}
