/*
 * Maps a product to a printer place, carrying both names for display.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductPrinterPlaceDto
    {
        public int ProductId { get; set; }

        public int PrinterPlaceId { get; set; }

        public string PrinterName { get; set; }

        public string ProductName { get; set; }
    }
}
