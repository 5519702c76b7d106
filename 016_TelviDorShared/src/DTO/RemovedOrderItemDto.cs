/*
 * Removed order item with guest, product, order, count, price and an optional reason.
 */
namespace TelviDor.Shared.DTO
{
    public class RemovedOrderItemDto
    {
        public int GuestIdentity { get; set; }

        public int ProductId { get; set; }

        public bool IsTakeAway { get; set; }

        public int OrderId { get; set; }

        public decimal Count { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// Nullable, so a removal may carry no reason.
        /// </summary>
        public int? ReasonId { get; set; }

        public string Comment { get; set; }
    }
}
