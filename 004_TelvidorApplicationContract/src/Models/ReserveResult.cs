/*
 * Outcome of a stock reservation: a success flag plus the products that are short of stock.
 * ThrowIfFail turns a failed result into an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvidor.Application.Contract.Models
{
    public class ReserveResult
    {
        /// <summary>
        /// Продукты, для которых не хватает остатка
        /// </summary>
        public IEnumerable<OutStockProduct> OutStockProducts
        {
            get;
            set;
        }

        public bool Success
        {
            get;
            set;
        }

        /// <summary>
        /// Does nothing when Success is true, whatever OutStockProducts holds.
        /// </summary>
        public void ThrowIfFail()
        {
            if (!Success)
            {
                // The message is a fixed prefix followed by product names joined with ", ". For
                // example, names Tea and Cake give the prefix plus "Tea, Cake". A null list gives
                // just the prefix, and a null name becomes an empty segment.
                throw new InvalidOperationException("Недостаточно остатка: " +
                    string.Join(", ", OutStockProducts?.Select(t => t.ProductName) ?? Enumerable.Empty<string>()));
            }
        }
    }

    public class OutStockProduct
    {
        public OutStockProduct(int productId, string productName, decimal remainder)
        {
            ProductId = productId;
            ProductName = productName;
            Remainder = remainder;
        }

        public int ProductId
        {
            get;
            set;
        }

        public string ProductName
        {
            get;
            set;
        }

        public decimal Remainder
        {
            get;
            set;
        }
    }
}
