/*
 * Result of splitting an order by guests. It carries the table id, the update response for the
 * source order, a created-order response, the order with its removed items, the ids of the removed
 * items, and the list of newly created orders.
 */
using Telvidor.Application.Contract.Models.Common;

using TelviDor.Shared.DTO;

using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class OrderSplittedByGuestsResult
    {
        /// <summary>
        /// The constructor does not set OrderItemContainer, so it stays null until assigned.
        /// </summary>
        public OrderSplittedByGuestsResult(int tableId, IOrderUpdateResponse orderUpdateResponse, IOrderResponse orderResponse, OrderWithRemovedOrderItemDto orderWithRemovedOrderItemDto, IEnumerable<int> removedOrderItemsIdList, IEnumerable<IOrderResponse> newCreatedOrders)
        {
            TableId = tableId;
            Order = orderWithRemovedOrderItemDto;
            OrderUpdatedResponse = orderUpdateResponse;
            OrderCreatedResponse = orderResponse;
            RemovedOrderItemsIdList = removedOrderItemsIdList;
            NewCreatedOrders = newCreatedOrders;
        }

        public IEnumerable<int> RemovedOrderItemsIdList { get; set; }

        public IEnumerable<IOrderResponse> NewCreatedOrders { get; set; }

        public IOrderUpdateResponse OrderUpdatedResponse { get; set; }
        
        public IOrderResponse OrderCreatedResponse { get; set; }

        public OrderItemContainer OrderItemContainer { get; set; }

        public int TableId { get; set; }

        public OrderWithRemovedOrderItemDto Order { get; set; }
    }
}
