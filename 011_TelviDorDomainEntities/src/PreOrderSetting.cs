using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Reminders and automatic acceptance of pre-orders, all measured back from the reserved time.
    /// </summary>
    public class PreOrderSetting : BaseEntity
    {
        public bool Notify { get; set; }
        public TimeSpan NotifyBefore { get; set; }
        public TimeSpan ReNotificationInterval { get; set; }
        public TimeSpan UnableToPostponeLeftTime { get; set; }
        public bool AutoAccept { get; set; }
        public TimeSpan AutoAcceptBeforeReservedAt { get; set; }
    }
}
