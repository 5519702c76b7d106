/*
 * Body for a Z-report lookup. ZReportId is sent as "zReportId" and is 0 when unset.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.EPOS
{
    public class GetZReportInfoRequest : EPosBaseRequest
    {
        [JsonProperty("zReportId")]
        public int ZReportId { get; set; }
    }
}
