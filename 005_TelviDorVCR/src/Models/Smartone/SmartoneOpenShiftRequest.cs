/*
 * Open-shift request naming the employee, sent as "employeeName".
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class SmartoneOpenShiftRequest
    {
        [JsonProperty("employeeName")]
        public string EmployeeName { get; set; }
    }
}
