/*
 * Reports that an order was paid, giving its id, type and number.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models
{
    public class QuavonoOrderPayedResponse
    {
        public int OrderId { get; set; }
        public OrderType OrderType { get; set; }
        public string OrderNumber { get; set; }
    }
}
