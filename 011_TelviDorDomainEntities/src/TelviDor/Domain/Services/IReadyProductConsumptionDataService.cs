/*
 * Contract for changing ready-product stock over an order's life: consuming on create and update,
 * and returning on cancel. Most methods yield ReadyProductWarehouseDtos, but the call-center
 * update yields ReadyProductWarehouse entities.
 */
using TelviDor.Domain.Dtos;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.Domain.Services;

public interface IReadyProductConsumptionDataService
{
    Task<IEnumerable<ReadyProductWarehouseDtos>> ConsumeReadyProductsWhenCreateOrder(IEnumerable<OrderItem> orderItems);

    Task SaveWhenCreatedOrder(int orderId);

    /// <summary>
    /// Gets the current lines and the removed ones, the latter typed only as OrderItemBase.
    /// </summary>
    Task<IEnumerable<ReadyProductWarehouseDtos>> ConsumeReadyProductsWhenUpdateOrder(IEnumerable<OrderItem> orderItems,
        IEnumerable<OrderItemBase> removedOrderItems);

    Task<IEnumerable<ReadyProductWarehouseDtos>> ReturnReadyProductsWhenCancelOrder(IEnumerable<OrderItem> orderItems);

    /// <summary>
    /// Unlike the plain update, removed lines are full OrderItem objects and the order id is passed
    /// explicitly.
    /// </summary>
    Task<IEnumerable<ReadyProductWarehouse>> ConsumeReadyProductsWhenUpdateOrderComingFromCallCenter(
        IEnumerable<OrderItem> orderItems, IEnumerable<OrderItem> removedOrderItems, int orderId);
}
