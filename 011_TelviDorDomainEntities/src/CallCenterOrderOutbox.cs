using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// One version of a call-centre order sent to the cloud, and what the cloud answered.
    /// </summary>
    public class CallCenterOrderOutbox : BaseEntity
    {
        public int OrderId { get; set; }
        public Order Order { get; set; }
        public int WebEvnovikOrderId { get; set; }
        public int Version { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool Handled { get; set; }
        public DateTime? HandeledAt { get; set; }
        public CallCenterOrderOutboxStatus Status { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
