/*
 * Links a product, by its int id, to a printer place, by its Guid PrinterPlaceSyncId. Url is
 * "PrinterPlace/product".
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ProductPrinterPlaceDto : IDto
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public Guid PrinterPlaceSyncId { get; set; }

        public string Url { get { return "PrinterPlace/product"; } }
    }
}
