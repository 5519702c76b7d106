/*
 * Carries an order's ready flag with its id, number and type, and a wrapper that holds many of
 * them.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models
{
    public class OrderReadyStatusRequest
    {
        /// <summary>
        /// isReady defaults to true, so callers passing only three arguments mark the order ready.
        /// </summary>
        public OrderReadyStatusRequest(int orderId, string orderNumber, OrderType orderType, bool isReady = true)
        {
            IsReady = isReady;
            OrderId = orderId;
            OrderNumber = orderNumber;
            OrderType = orderType;
        }
        
        
        public string OrderNumber { get; set; }

        public bool IsReady { get; set; }
        
        public int OrderId { get; set; }
        
        public OrderType OrderType { get; set; }
    }

    public class ListOrderReadyStatusRequest
    {
        public ICollection<OrderReadyStatusRequest> Orders { get; set; }
    }
}
