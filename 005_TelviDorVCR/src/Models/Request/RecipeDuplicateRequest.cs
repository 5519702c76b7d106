/*
 * Body for a Regos duplicate receipt request. The id goes out as "id", and the empty constructor
 * lets serializers create instances.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Request
{
    public class RecipeDuplicateRequest
    {
        public RecipeDuplicateRequest()
        {
        }

        public RecipeDuplicateRequest(string regosVCRId)
        {
            RegosVCRId = regosVCRId;
        }
        [JsonProperty("id")]
        public string RegosVCRId { get; set; }
    }
}
