/*
 * Names a printer place by title, printer name and SyncId. ProductPrinterPlaceDto refers to it by
 * that SyncId, and its Url is "printerPlace".
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class PrinterPlaceDto : IDto
    {
        public int Id { get; set; }
        public string PrinterName { get; set; }
        public string Title { get; set; }
        public Guid SyncId { get; set; }

        public string Url { get { return "printerPlace"; } }
    }
}
