/*
 * Holds one item's JSON fields: descriptive strings that name and classify the goods, and integer
 * quantity, amount, discount and VAT figures, each mapped to a snake_case key.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models
{
    public class Position
    {
        /// <summary>
        /// With default Newtonsoft settings, any string left unset is written as a JSON null rather
        /// than omitted.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("barcode")]
        public string Barcode { get; set; }

        [JsonProperty("icps")]
        public string Icps { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("articul")]
        public string Articul { get; set; }

        [JsonProperty("unit_name")]
        public string UnitName { get; set; }

        [JsonProperty("size_name")]
        public string SizeName { get; set; }

        [JsonProperty("brand_name")]
        public string BrandName { get; set; }

        [JsonProperty("producer_name")]
        public string ProducerName { get; set; }

        [JsonProperty("color_name")]
        public string ColorName { get; set; }

        [JsonProperty("country_name")]
        public string CountryName { get; set; }

        [JsonProperty("department_name")]
        public string DepartmentName { get; set; }

        [JsonProperty("group_name")]
        public string GroupName { get; set; }

        [JsonProperty("type_name")]
        public string TypeName { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        /// <summary>
        /// These four numbers are int, so they hold only whole values, and a fractional quantity or
        /// sum has to be scaled or rounded before it is stored here.
        /// </summary>
        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        [JsonProperty("amount")]
        public int Amount { get; set; }

        [JsonProperty("discount")]
        public int Discount { get; set; }

        [JsonProperty("vat_value")]
        public int VatValue { get; set; }
    }
}
