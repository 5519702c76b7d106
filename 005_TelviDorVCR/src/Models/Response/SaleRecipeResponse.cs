/*
 * Regos sale and receipt-info responses built on ResponseRoot<T>, plus the duplicate-print
 * response. Result names mix cases, such as "QRCodeURL", "TerminalID" and "ReceiptNo", and
 * Newtonsoft matches them without regard to case when reading.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Response
{
    public class SaleRecipeResponse : ResponseRoot<SaleRecipeResponseModel>
    {
    }

    public class SaleRecipeResponseModel
    {
        [JsonProperty("id")]
        public string RegosVCRId { get; set; }
        [JsonProperty("QRCodeURL")]
        public string QrCodeURL { get; set; }
        [JsonProperty("TerminalID")]
        public string TerminalId { get; set; }
        /// <summary>
        /// Error and description sit inside Result, so they are checked separately from the
        /// envelope's ok flag.
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("ReceiptNo")]
        public string RecipeNumber { get; set; }
        [JsonProperty("FiscalSign")]
        public string FiscalSign { get; set; }
        [JsonProperty("DateTime")]
        public string DateTime { get; set; }
    }

    /// <summary>
    /// Returned bare by PrintChequeDuplicateRequest, without the ResponseRoot envelope.
    /// </summary>
    public class RecipeDuplicateResponseModel
    {
        [JsonProperty("id")]
        public string RegosVCRId { get; set; }
        [JsonProperty("error")]
        public string Error { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        
        /// <summary>
        /// True only when Error is null, empty or whitespace, so any error text reads as
        /// false.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccess => string.IsNullOrWhiteSpace(Error);
    }

    public class GetRecieptInfoResponse : ResponseRoot<ReceiptInfo>
    {
    }
}
