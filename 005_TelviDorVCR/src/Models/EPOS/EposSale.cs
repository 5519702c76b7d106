/*
 * EPOS sale body holding company, staff and contact details plus the payment params, with method
 * and token inherited from EPosBaseRequest. EPosRefund extends this class, so any field added here
 * is also sent with refunds.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.EPOS
{
    public class EposSale : EPosBaseRequest
    {
        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("companyAddress")]
        public string CompanyAddress { get; set; }

        [JsonProperty("companyINN")]
        public string CompanyINN { get; set; }

        [JsonProperty("staffName")]
        public string StaffName { get; set; }

        [JsonProperty("params")]
        public EPosParam EPosParam { get; set; }

        /// <summary>
        /// A plain int with no default, so 0 is sent when it is unset.
        /// </summary>
        [JsonProperty("printerSize")]
        public int PrinterSize { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }
        
        [JsonProperty("companyPhoneNumber")]
        public string CompanyPhoneNumber { get; set; }
        
        [JsonProperty("extraInfo")]
        public EposExtraInfo ExtraInfo { get; set; }
    }
}
