/*
 * Carries a delivery price and a callback field that takes a decimal.
 */
using System;

namespace TelviDor.WPF.Models
{
    public class DeliverPriceSuggestionParam
    {
        public decimal DeliverPrice { get; set; }
        public Action<decimal> DeliverPriceSelected;
    }
}
