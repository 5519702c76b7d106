/*
 * Product id with a quantity, built either from an order line or from raw values.
 */
using TelviDor.Domain.Entities;

namespace Telvidor.Application.Contract.Models
{
    public class StockModel
    {
        /// <summary>
        /// Copies ProductId and Count from the order line. A null orderItem throws
        /// NullReferenceException.
        /// </summary>
        public StockModel(OrderItem orderItem)
        {
            ProductId = orderItem.ProductId;
            Quantity = orderItem.Count;
        }

        public StockModel(int productId, decimal quantity)
        {
            ProductId = productId;
            Quantity = quantity;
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
    }
}
