/*
 * Link between a product and a printer place, holding only the two ids and their navigations, with
 * no BaseEntity base.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class ProductPrinterPlace: IStoreRemove
    {
        public int ProductId { get; set; }
        public Product Product { get; set; }

        public int PrinterPlaceId { get; set; }
        public PrinterPlace PrinterPlace { get; set; }
    }
}
