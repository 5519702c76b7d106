/*
 * Result returned after an order is canceled. It carries the order's type, table, creating worker,
 * online order id, totals, discount, service percentage, delivery price and creation time, along
 * with its payments and order items. Flags record whether the order was sent to tax and whether it
 * has service.
 */
using Telvidor.Application.Contract.Models.Common;

using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;

using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class OrderCancelResponse
    {
        public int OrderId { get; set; }

        public bool SendedToTax { get; set; }

        public bool HasService { get; set; }

        public OrderType OrderType { get; set; }

        public int? TableModelId { get; set; }

        /// <summary>
        /// The unioned table ids come as one string, not as a list.
        /// </summary>
        public string UnionedTablesIdList { get; set; }

        public int? WorkerCreatedId { get; set; }

        public int? OnlineOrderId { get; set; }

        public decimal Total { get; set; }

        public decimal ItemTotal { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal ServicePercentage { get; set; }

        public DateTime Created { get; set; }

        public string OrderNumber { get; set; }

        public decimal DeliverPrice { get; set; }

        public IEnumerable<PaymentOrderDto> PaymentOrders { get; set; }
        
        public IEnumerable<IAmOrderItem> OrderItems { get; set; }
    }
}
