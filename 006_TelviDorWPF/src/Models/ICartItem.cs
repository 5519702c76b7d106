/*
 * Cart entry contract: a settable product, plus read-only decimal total and count.
 */
using TelviDor.WPF.Models.ViewModels;

namespace TelviDor.WPF.Models
{
    public interface ICartItem
    {
        decimal Total { get; }
        decimal Count { get; }
        ProductViewModel Product { get; set; }
    }
}
