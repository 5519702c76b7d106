/*
 * Represents one sent SMS log row: transaction id, time, success or error, worker, phone and
 * content, with optional linked order data.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class SendedSmsLogDto
    {
        public int Id { get; set; }
        public string TransactionId { get; set; }
        public DateTime SendedAt { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public int WorkerId { get; set; }
        public string PhoneNumber { get; set; }
        public string WorkerName { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// HasOrder is a separate flag; nothing here ties it to Order being non-null.
        /// </summary>
        public bool HasOrder { get; set; }
        public SendedSmsLogOrderDto Order { get; set; }
    }

    public class SendedSmsLogOrderDto
    {
        public int OrderId { get; set; }
        public DateTime CreatedAt { get; set; }
        public string OrderNumber { get; set; }
        /// <summary>
        /// Nullable, so an order without a shift id keeps null.
        /// </summary>
        public int? WorkerShiftId { get; set; }
    }
}
