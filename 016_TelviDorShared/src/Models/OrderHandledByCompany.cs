/*
 * Links an order id and number to the company that handled the order and to the customer's phone
 * number.
 */
namespace TelviDor.Shared.Models
{
    public class OrderHandledByCompany
    {
        public int OrderId { get; set; }
        public string CompanyTitle { get; set; }
        public string CustomerPhonenumber { get; set; }
        public string OrderNumber { get; set; }
    }
}
