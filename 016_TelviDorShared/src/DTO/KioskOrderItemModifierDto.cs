/*
 * Describes one modifier on a kiosk line: menu modifier id, price and quantity.
 */
namespace TelviDor.Shared.DTO
{
    public class KioskOrderItemModifierDto
    {
        public string MenuModifierId { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }
    }
}
