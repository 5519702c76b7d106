/*
 * A refund response record tied to exactly one OrderVCRSale through OrderVCRSaleId.
 */
namespace TelviDor.Domain.Entities
{
    public class OrderVCRRefund : VCResponseEntityBase
    {
        public OrderVCRSale OrderVCRSale { get; set; }

        public int OrderVCRSaleId { get; set; }
    }
}
