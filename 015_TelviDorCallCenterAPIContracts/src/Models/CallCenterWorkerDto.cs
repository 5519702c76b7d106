/*
 * Worker payload: name, phone number, car title, car plate number and a code, plus an id under the
 * capitalized Id key.
 */
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
    public class CallCenterWorkerDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        /// <summary>
        /// The name key fills FIO.
        /// </summary>
        [JsonProperty("name")]
        public string FIO { get; set; }
        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
        [JsonProperty("car_title")]
        public string CarTitle { get; set; }
        [JsonProperty("car_number")]
        public string CarPlateNumber { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
