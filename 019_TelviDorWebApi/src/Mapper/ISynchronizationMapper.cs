/*
 * Contract for mapping orders, order items, removed items, debts, workers and shifts for
 * synchronization. Every map method returns a bare Task with no result value.
 */
using TelviDor.Domain.Entities;
using TelviDor.WebApi.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Mapper
{
    public interface ISynchronizationMapper
    {
        /// <summary>
        /// Supplies the ISynchronizationModelCreator the implementation works with. No other member
        /// of the contract takes one.
        /// </summary>
        void SetSynchronizationModelCreator(ISynchronizationModelCreator synchronizationModelCreator);
        Task MapOrder(Order order);
        Task MapOrders(IEnumerable<Order> orders);
        Task MapOrderAndOrderItems(Order order);
        Task MapOrderItem(OrderItem orderItem);
        Task MapOrderItems(IEnumerable<OrderItem> orderItems);
        Task MapRemovedOrderItem(OrderItem orderItem);
        Task MapRemovedOrderItems(IEnumerable<RemovedOrderItem> removedOrderItems);
        Task MapOrderDebt(OrderDebt orderDebt);
        Task MapWorker(Worker worker);
        Task MapShift(Shift shift);
        Task MapShift(WorkerShift shift);
    }
}
