/*
 * Holds the fields shared by every Smartone reply. IsSuccess needs Status to be exactly "success"
 * and Code to be 0, so "Success", or "success" with code 5, counts as failure.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class SmartoneBaseResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("printError")]
        public int PrintError { get; set; }

        public bool IsSuccess => Status == "success" && Code == 0;
    }
}
