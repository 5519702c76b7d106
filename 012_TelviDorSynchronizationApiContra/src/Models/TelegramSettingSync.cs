/*
 * Telegram notification settings; Newtonsoft maps them to snake_case names. Flags cover sending
 * cheques, canceled cheques, cheques at shift close, and order items.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class TelegramSettingSync
    {
        [JsonProperty("send_cheques")]
        public bool SendCheques { get; set; }
        
        [JsonProperty("send_canceled_cheques")]
        public bool SendCanceledCheques { get; set; }
        
        [JsonProperty("send_cheques_when_shift_closed")]
        public bool SendChequesWhenShiftClosed { get; set; }
        
        /// <summary>
        /// All target ids arrive in one string; this type defines no separator for them.
        /// </summary>
        [JsonProperty("tg_ids")]
        public string TelegramIds { get; set; }
        
        [JsonProperty("send_order_items")]
        public bool SendOrderItems { get; set; }
    }
}
