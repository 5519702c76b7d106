/*
 * Describes how an order's items are split among guests, with the order and worker ids. Each
 * GuestItemSplittedDto has a Rank and, for each product, a quantity and the order item ids that
 * quantity draws from.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class SplitGuestItemRequest
    {
        public int WorkerId { get; set; }

        public int OrderId { get; set; }

        public IEnumerable<GuestItemSplittedDto> GuestItemSplittedDtos { get; set; }
    }

    public class GuestItemSplittedDto
    {
        public int Rank { get; set; }

        public IEnumerable<GuestItemByProductDto> GuestItems { get; set; }
    }

    public class GuestItemByProductDto
    {
        public int ProductId { get; set; }

        public decimal Quantity { get; set; }

        public IEnumerable<int> OrderItemIds { get; set; }
    }
}
