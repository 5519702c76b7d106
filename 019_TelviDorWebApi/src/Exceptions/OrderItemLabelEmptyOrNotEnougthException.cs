/*
 * Exception that can carry a message and the titles of the products it concerns; each constructor
 * fills only what it receives.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.WebApi.Exceptions
{
    public class OrderItemLabelEmptyOrNotEnougthException : System.Exception
    {
        /// <summary>
        /// Null unless the two-argument constructor was used.
        /// </summary>
        public IEnumerable<string> ProductsTitle { get; set; }

        public OrderItemLabelEmptyOrNotEnougthException()
        {

        }

        public OrderItemLabelEmptyOrNotEnougthException(string message) : base(message)
        {

        }

        public OrderItemLabelEmptyOrNotEnougthException(string message, IEnumerable<string> productsTitle) : base(message)
        {
            ProductsTitle = productsTitle;
        }
    }
}
