/*
 * Holds a cart modifier's title, amount and price as settable properties.
 */
namespace TelviDor.WPF
{
    public class CustomerCartModifierViewModel
    {
        public string Title { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
    }
}
