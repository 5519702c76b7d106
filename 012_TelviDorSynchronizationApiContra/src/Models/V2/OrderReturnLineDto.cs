/*
 * Transfer shape for one returned product. It carries three prices (ProductPrice,
 * ProductSellingPrice, FinalPrice), an IsFree flag, an optional size-price id, a serial number and
 * a SyncId.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderReturnLineDto
    {
        public int ProductId { get; set; }

        public decimal Quantity { get; set; }

        public decimal ProductPrice { get; set; }

        public decimal ProductSellingPrice { get; set; }

        public decimal FinalPrice { get; set; }

        public bool IsFree { get; set; }

        public int? ProductSizePriceId { get; set; }

        public string SerialNumber { get; set; }

        public Guid SyncId { get; set; }
    }
}
