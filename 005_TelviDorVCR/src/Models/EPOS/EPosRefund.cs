/*
 * A refund is a full EPOS sale with the receipt identity fields added under "refundInfo".
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.EPOS
{
    public class EPosRefund : EposSale
    {
        [JsonProperty("refundInfo")]
        public EPosRecipeInfoMessage EPosRecipeInfo { get; set; }
    }
}
