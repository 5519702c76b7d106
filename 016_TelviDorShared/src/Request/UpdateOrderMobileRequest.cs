/*
 * Holds two wrappers around an order with a printer name; only the update variant also carries a
 * worker id.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Request
{
    public class UpdateOrderMobileRequest
    {
        public Order Order { get; set; }
        public int WorkerId { get; set; }
        public string PrinterName { get; set; }
    }

    public class CreateTakeAwayOrderFromMobile
    {
        public Order Order { get; set; }
        public string PrinterName { get; set; }
    }
}
