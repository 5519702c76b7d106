/*
 * Turns domain order, order-item, shift and worker entities into synchronization models through
 * MapperHelper and hands them to the _synchronizationModelCreator inherited from
 * SynchronizationMapperBase. Most methods add to that creator's Builder and return an already
 * completed task, so their work is done by the time they return. MapOrderDebt and both MapShift
 * overloads instead await CreateModelAsPost. The database context from the constructor goes only
 * to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts;

namespace TelviDor.WebApi.Mapper
{
    public class OfflineSynchronizationMapper : SynchronizationMapperBase, ISynchronizationMapper
    {
        public OfflineSynchronizationMapper(TelviDorDbContext dbContext) : base(dbContext)
        {
        }

        public Task MapOrder(Order order)
        {
            _synchronizationModelCreator.Builder.AddNew(MapperHelper.Map(order));
            return Task.CompletedTask;
        }

        public Task MapOrderAndOrderItems(Order order)
        {
            // MapOrder and MapOrderItems finish synchronously, so their tasks need no await, and
            // the order reaches the Builder before its items.
            MapOrder(order);
            MapOrderItems(order.OrderItems);
            return Task.CompletedTask;
        }

        public async Task MapOrderDebt(OrderDebt orderDebt)
        {
            var model = MapperHelper.Map(orderDebt);
            await _synchronizationModelCreator.CreateModelAsPost(model);
        }

        public Task MapOrderItem(OrderItem orderItem)
        {
            _synchronizationModelCreator.Builder.AddNew(MapperHelper.Map(orderItem));
            return Task.CompletedTask;
        }

        public Task MapOrderItems(IEnumerable<OrderItem> orderItems)
        {
            // Select is deferred, so each item is mapped only when the Builder enumerates the
            // sequence.
            _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(orderItems.Select(x => MapperHelper.Map(x)));
            return Task.CompletedTask;
        }

        public Task MapOrders(IEnumerable<Order> orders)
        {
            _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(orders.Select(x => MapperHelper.Map(x)));
            return Task.CompletedTask;
        }

        public Task MapRemovedOrderItem(OrderItem orderItem)
        {
            // A single removed item goes through Delete, while the collection overload below adds
            // its mapped RemovedOrderItem records as a new array.
            _synchronizationModelCreator.Builder.Delete(MapperHelper.Map(orderItem));
            return Task.CompletedTask;
        }

        public Task MapRemovedOrderItems(IEnumerable<RemovedOrderItem> removedOrderItems)
        {
            _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(removedOrderItems.Select(x => MapperHelper.Map(x)));
            return Task.CompletedTask;
        }

        public async Task MapShift(Shift shift)
        {
            await _synchronizationModelCreator.CreateModelAsPost(MapperHelper.Map(shift));
        }

        /// <summary>
        /// Overload for WorkerShift that uses the same awaited post path as the Shift version.
        /// </summary>
        public async Task MapShift(WorkerShift shift)
        {
            await _synchronizationModelCreator.CreateModelAsPost(MapperHelper.Map(shift));
        }

        public Task MapWorker(Worker worker)
        {
            _synchronizationModelCreator.Builder.AddNew(MapperHelper.Map(worker));
            return Task.CompletedTask;
        }
    }
}
