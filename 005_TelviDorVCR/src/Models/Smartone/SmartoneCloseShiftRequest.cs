/*
 * Close-shift request naming the employee and an operation for orders that are still open.
 */
using Newtonsoft.Json;

namespace TelviDor.VCR.Models.Smartone
{
    public class SmartoneCloseShiftRequest
    {
        [JsonProperty("employeeName")]
        public string EmployeeName { get; set; }

        /// <summary>
        /// Without an attribute, this goes out under its own name, "openOrdersOperation".
        /// </summary>
        public string openOrdersOperation { get; set; }
    }
}
