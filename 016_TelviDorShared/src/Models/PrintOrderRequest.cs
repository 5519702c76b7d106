/*
 * Asks for one order to be printed; AutoCompleteOrder is false in both constructors unless it is
 * set afterwards.
 */
namespace TelviDor.Shared.Models
{
    public class PrintOrderRequest
    {
        public PrintOrderRequest()
        {
        }

        public PrintOrderRequest(int orderId)
        {
            OrderId = orderId;
        }

        public int OrderId { get; set; }
        public bool AutoCompleteOrder { get; set; }
    }
}
