using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A message waiting for one kitchen screen. SequenceNumber counts per terminal; DeliveredAt
    /// stays null until the screen confirms it.
    /// </summary>
    public class KDSOutboxMessage
    {
        public long Id { get; set; }
        public int TerminalId { get; set; }
        public Terminal Terminal { get; set; }
        public int OrderId { get; set; }
        public KDSMessageType MessageType { get; set; }
        public string Payload { get; set; }
        public long SequenceNumber { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? DeliveredAt { get; set; }
    }
}
