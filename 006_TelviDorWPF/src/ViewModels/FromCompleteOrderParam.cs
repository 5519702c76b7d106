/*
 * Pairs a paid flag with the cart it applies to, for passing both together.
 */
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.ViewModels
{
    public class FromCompleteOrderParam
    {
        public FromCompleteOrderParam(bool payed, CartStoreBase cart)
        {
            Payed = payed;
            Cart = cart;
        }

        public bool Payed { get; set; }

        public CartStoreBase Cart { get; set; }
    }
}
