/*
 * Exception that carries the ids of the products it concerns.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.WebApi.Exceptions
{
    public class ProductNotInSaleException : System.Exception
    {
        public IEnumerable<int> ProductsId { get; set; }

        public ProductNotInSaleException()
        {

        }

        public ProductNotInSaleException(IEnumerable<int> ids)
        {
            // Stored as given; the exception message stays the default.
            ProductsId = ids;
        }
    }
}
