/*
 * One order as shown on a TV display: creation time, order number, id, readiness and order type.
 * All values are set through the constructor and stay writable afterwards.
 */
using TelviDor.Domain.Entities;

using System;

namespace TelviDor.WebApi.Models.Request
{
    public class OrderForTvRequest
    {
        public OrderForTvRequest(DateTime created, string orderNumber, int orderId, bool isReady, OrderType orderType)
        {
            Created = created;
            OrderNumber = orderNumber;
            OrderId = orderId;
            IsReady = isReady;
            OrderType = orderType;
        }

        public OrderType OrderType { get; set; }
        public DateTime Created { get; set; }

        public string OrderNumber { get; set; }

        public int OrderId { get; set; }

        public bool IsReady { get; set; }
    }
}
