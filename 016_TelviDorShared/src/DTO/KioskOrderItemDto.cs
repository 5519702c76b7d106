/*
 * Describes one kiosk order line by product id and menu item id, with price, quantity and
 * modifiers.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class KioskOrderItemDto
    {
        public int ProductId { get; set; }

        public string MenuItemId { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        public IEnumerable<KioskOrderItemModifierDto> Modifiers { get; set; }
    }
}
