/*
 * Result returned after an order is completed. It holds the order id and number, creation time,
 * optional table, totals, discount, service percentage, delivery price and payment records, plus
 * two tax flags.
 */
using TelviDor.Shared.DTO;

using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class CompleteOrderResponse
    {
        /// <summary>
        /// SendedToTax and SendTax are two separate flags, and each is set on its own.
        /// </summary>
        public bool SendedToTax { get; set; }

        public bool SendTax { get; set; }

        public int? TableId { get; set; }

        public int OrderId { get; set; }

        public decimal Total { get; set; }

        public decimal ItemTotal { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal ServicePercentage { get; set; }

        public DateTime Created { get; set; }

        public string OrderNumber { get; set; }

        public decimal DeliverPrice { get; set; }


        public IEnumerable<PaymentOrderDto> PaymentOrders { get; set; }
    }
}
