/*
 * Carries the product and articul ids of a stock shortfall. No message is set, so handlers read
 * these properties.
 */
using System;

namespace TelviDor.Infrastructure.Exceptions
{
    public class NotEnoughReadyProductInWarehouseException : Exception
    {
        public int ProductId { get; set; }

        public int ProductArticulId { get; set; }

        public NotEnoughReadyProductInWarehouseException(int productId, int articulId)
        {
            ProductId = productId;
            ProductArticulId = articulId;
        }
    }
}
