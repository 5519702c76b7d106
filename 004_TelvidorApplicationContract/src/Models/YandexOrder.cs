/*
 * Incoming external order with delivery and payment info, an order type, detail data and item
 * lines. Each YandexOrderItem carries a product, a quantity and a price.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class YandexOrder
    {
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// An int kept separately from both Id and the string EatsId.
        /// </summary>
        public int OnlineOrderId
        {
            get;
            set;
        }

        public string EatsId
        {
            get;
            set;
        }

        public DeliveryInfo DeliveryInfo
        {
            get;
            set;
        }

        public PaymentInfo PaymentInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Stored apart from DeliveryInfo, and nothing here ties the two together.
        /// </summary>
        public bool DeliveryPriceIncluded
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public OrderType OrderType
        {
            get;
            set;
        }
        public YandexDetailDto YandexDetail
        {
            get;
            set;
        }

        public IEnumerable<YandexOrderItem> OrderItems
        {
            get;
            set;
        }
    }

    /// <summary>
    /// No line total is stored. Quantity times Price, for example 2 at 150 giving 300, must be
    /// worked out by the reader when needed.
    /// </summary>
    public class YandexOrderItem
    {
        public int Id
        {
            get;
            set;
        }

        public int ProductId
        {
            get;
            set;
        }

        public decimal Quantity
        {
            get;
            set;
        }

        public decimal Price
        {
            get;
            set;
        }
    }
}
