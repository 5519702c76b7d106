/*
 * Pairs an order id with an accepted flag bound from accepted_state.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class CallCenterOrderDto
    {
        public int Id { get; set; }
        [JsonProperty("accepted_state")]
        public bool AcceptedState { get; set; }
    }
}
