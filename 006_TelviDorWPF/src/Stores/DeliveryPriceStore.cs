/*
 * Keeps delivery prices in one list created once; Initialize clears it and copies the given items
 * in, so references to DeliveryPrices see the new contents.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Models.ViewModels;
using System.Collections.Generic;

namespace TelviDor.WPF.Stores
{
    public class DeliveryPriceStore
    {
        public List<DeliveryPrice> DeliveryPrices { get; }
        public DeliveryPriceStore()
        {
            DeliveryPrices = new List<DeliveryPrice>();
        }

        public void Initialize( IEnumerable<DeliveryPrice> deliveryPrices)
        {
            DeliveryPrices.Clear();
            DeliveryPrices.AddRange(deliveryPrices);
        }
    }
}
