/*
 * Holds one SMS log entry for an order; WorkerId is nullable, so an entry without a worker keeps
 * null.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class SmsOrderLogDto
    {
        public string Content { get; set; }
        public DateTime SendedAt { get; set; }
        public bool Success { get; set; }
        public int? WorkerId { get; set; }
        public string WorkerName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
