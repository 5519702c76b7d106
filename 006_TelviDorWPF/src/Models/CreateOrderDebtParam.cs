/*
 * Bundles a customer id, order total and phone number with an OrderDebtViewModel Response
 * property, with no behavior of its own.
 */
using TelviDor.WPF.Models.ViewModels;

namespace TelviDor.WPF.Models
{
    public class CreateOrderDebtParam
    {
        public int CustomerId { get; set; }
        public decimal OrderTotal { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public OrderDebtViewModel Response { get; set; }
    }
}
