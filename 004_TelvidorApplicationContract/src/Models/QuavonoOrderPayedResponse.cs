/*
 * Outcome of processing a paid Quavono order. It holds the local order id, the string
 * EvnovikOrderId, the order type and number, and the Handled and PrintOrder flags.
 */
using TelviDor.Domain.Entities;


namespace Telvidor.Application.Contract.Models
{
    public class QuavonoOrderPayedResponse
    {
        public int OrderId { get; set; }

        public string EvnovikOrderId { get; set; }

        public OrderType OrderType { get; set; }

        public string OrderNumber { get; set; }

        public bool Handled { get; set; }

        public bool PrintOrder { get; set; }
    }
}
