/*
 * Log row for one SMS attempt: the phone number, body, send time, success flag and error message.
 * It also holds a transaction id, the required sending worker and an optional order.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    public class SmsLog : BaseEntity
    {
        public string TransactionId { get; set; }
        public string Body { get; set; }
        public DateTime SendedAt { get; set; }
        public string ErrorMessage { get; set; }
        public string PhoneNumber { get; set; }
        public bool Success { get; set; }
        public int WorkerId { get; set; }
        public Worker Worker { get; set; }
        public int? OrderId { get; set; }
        public Order Order { get; set; }
    }
}
