/*
 * Order-line contract with decimal count and price, plus a service-percentage flag.
 */
namespace TelviDor.Shared.Models
{
    public interface IOrderItem
    {
        decimal Count { get; set; }

        decimal Price { get; set; }

        bool UseInServicePercentage { get; set; }
    }
}
