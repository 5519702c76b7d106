/*
 * Returns a created kiosk order's id, numeric order type, order number and creation time.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class KioskOrderCreatedResponse
    {
        public int Id { get; set; }

        public int OrderType { get; set; }

        public string OrderNumber { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
