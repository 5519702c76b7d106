/*
 * Carries a kiosk order request: an idempotency id, QR code, comment, IP address, numeric order
 * type and item lines.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class KioskOrderDto
    {
        public string IdempotencyId { get; set; }

        public string QrCode { get; set; }

        public string Comment { get; set; }

        public string IpAddress { get; set; }

        public int OrderType { get; set; }

        public IEnumerable<KioskOrderItemDto> Items { get; set; }
    }
}
