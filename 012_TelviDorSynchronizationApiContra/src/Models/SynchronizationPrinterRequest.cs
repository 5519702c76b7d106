/*
 * Request that carries printer places and product-to-printer-place links, both as lists of V2
 * DTOs.
 */
using System.Collections.Generic;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.Synchronization.Api.Contracts.Models;

public class SynchronizationPrinterRequest
{
    public IEnumerable<PrinterPlaceDto> Printers { get; set; }
    public IEnumerable<ProductPrinterPlaceDto> ProductPrinters { get; set; }
}
