/*
 * Opens an order for a table with a guest count; the shift and worker ids are optional.
 */
using System;

namespace TelviDor.Shared.Request
{
    public class CreateOrderMobileRequest
    {
        public int TableId { get; set; }
        public DateTime Created { get; set; }
        public int? ShiftId { get; set; }
        public int? WorkerId { get; set; }
        public int GuestCount { get; set; }
    }
}
