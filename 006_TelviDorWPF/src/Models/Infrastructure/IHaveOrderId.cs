/*
 * Gives an object a settable integer OrderId that ties it to an order.
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public interface IHaveOrderId
    {
        int OrderId { get; set; }
    }
}
