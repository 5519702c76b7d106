/*
 * Flags for sending cheques, canceled cheques, cheques at shift close and order items, with the
 * target ids kept in one string.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class TelegramSetting : BaseEntity
    {
        public bool SendCheques { get; set; }
        public bool SendCanceledCheques { get; set; }
        public bool SendChequesWhenShiftClosed { get; set; }
        public bool SendOrderItems { get; set; }
        public string TelegramIds { get; set; }
    }
}
