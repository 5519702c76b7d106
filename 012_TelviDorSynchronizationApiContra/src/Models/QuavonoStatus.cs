using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Both flags false means the payment is neither paid nor cancelled yet.
    /// </summary>
    public class QuavonoStatus
    {
        public bool Canceled { get; set; }
        public bool Paid { get; set; }
        /// <summary>
        /// Provider's status text and payment details; InProgress means the payment is still being processed.
        /// </summary>
        public string Status { get; set; }
        public string PaymentSystem { get; set; }
        public DateTime? PaymentTime { get; set; }
        public bool InProgress { get; set; }
    }
}
