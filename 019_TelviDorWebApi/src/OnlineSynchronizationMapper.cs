/*
 * Converts domain entities to Sync models through MapperHelper, swaps local worker and product ids
 * for their ArticulId values looked up in the context, and hands each model to the model creator
 * from the base class. Single orders, items and workers go through Builder.AddNew and collections
 * through Builder.AddDataAsNewArrayJson. A removed item goes through Builder.Delete, while debts
 * and shifts go through the awaited CreateModelAsPost. SetSynchronizationModelCreator must be
 * called before any method here, otherwise _synchronizationModelCreator is null when first used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.EntityFrameworkCore;

namespace
    TelviDor.WebApi.Mapper
{
    public class OnlineSynchronizationMapper : SynchronizationMapperBase, ISynchronizationMapper
    {
        public OnlineSynchronizationMapper(TelviDorDbContext dbContext) : base(dbContext)
        {
        }

        public async Task MapOrder(Order order)
        {
            var orderSync = await MapOrderToOrderSync(order);
            _synchronizationModelCreator.Builder.AddNew(orderSync, 21);
        }

        /// <summary>
        /// The order is added first and its items follow as a separate array, not nested inside the
        /// order.
        /// </summary>
        public async Task MapOrderAndOrderItems(Order order)
        {
            await MapOrder(order);
            await MapOrderItems(order.OrderItems);
        }

        /// <summary>
        /// The debt's worker must exist, since its ArticulId is read without a null check.
        /// </summary>
        public async Task MapOrderDebt(OrderDebt orderDebt)
        {
            var worker =  await _dbContext.Workers.FindAsync(orderDebt.WorkerId);
            var debt = MapperHelper.Map(orderDebt);
            debt.WorkerId = worker.ArticulId;
            await _synchronizationModelCreator.CreateModelAsPost(debt, 35);
        }

        public async Task MapOrderItem(OrderItem orderItem)
        {
            var orderItemSync = await Map(orderItem);
            _synchronizationModelCreator.Builder.AddNew(orderItemSync, 41);
        }

        /// <summary>
        /// Items are mapped one by one and added as a single array; an empty collection still adds
        /// an empty array.
        /// </summary>
        public async Task MapOrderItems(IEnumerable<OrderItem> orderItems)
        {
            
            var result = new List<OrderItemSync>();
            foreach (var orderItem in orderItems)
            {
                var item = await Map(orderItem);
                result.Add(item);
            }
            _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(result, 52);
        }

        public async Task MapOrders(IEnumerable<Order> orders)
        {
            var result = new List<OrderSync>();
            foreach (var order in orders)
            {
                var item = await MapOrderToOrderSync(order);
                result.Add(item);
            }
            _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(result, 63);
        }

        /// <summary>
        /// A removed item is mapped exactly like a live one and passed to Builder.Delete instead of
        /// AddNew.
        /// </summary>
        public async Task MapRemovedOrderItem(OrderItem orderItem)
        {
            var orderItemSync = await Map(orderItem);
            _synchronizationModelCreator.Builder.Delete(orderItemSync, 69);
        }

        /// <summary>
        /// Uses the same lookups as Map, but for RemovedOrderItem entities: the product is required
        /// and the worker is optional.
        /// </summary>
        public async Task MapRemovedOrderItems(IEnumerable<RemovedOrderItem> removedOrderItems)
        {
            var result = new List<RemovedOrderItemSync>();
            foreach (var item in removedOrderItems)
            {
                var product = await _dbContext.Products.FindAsync(item.ProductId);
                var worker = await _dbContext.Workers.FindAsync(item.WorkerId);
                var local = MapperHelper.Map(item);
                local.ProductId = product.ArticulId;
                local.WorkerId = worker?.ArticulId;
                result.Add(local);
            }
            _synchronizationModelCreator.Builder.AddDataAsNewArrayJson(result, 84);
        }

        /// <summary>
        /// The creating worker must exist; a missing closing worker gives a null
        /// ClosedShiftWorkerId.
        /// </summary>
        public async Task MapShift(Shift shift)
        {
            var sync = MapperHelper.Map(shift);
            var createdWorker =  await _dbContext.Workers.FindAsync(shift.CreatedShiftWorkerId);
            var closedWorekr = await _dbContext.Workers.FindAsync(shift.ClosedShiftWorkerId);
            sync.CreatedShiftWorkerId = createdWorker.ArticulId;
            sync.ClosedShiftWorkerId = closedWorekr?.ArticulId;
            await _synchronizationModelCreator.CreateModelAsPost(sync, 95);
        }

        public async Task MapShift(WorkerShift shift)
        {
            var sync = MapperHelper.Map(shift);
            var worker =  await _dbContext.Workers.FindAsync(shift.WorkerId);
            sync.WorkerId = worker.ArticulId;
            await _synchronizationModelCreator.CreateModelAsPost(sync, 103);
        }

        /// <summary>
        /// Reloads the worker by its Id to read ArticulId, so the worker must already be stored;
        /// FindAsync returns the tracked instance when the context already holds it.
        /// </summary>
        public async Task MapWorker(Worker worker)
        {
            var workerSync = MapperHelper.Map(worker);
            var entity = await _dbContext.Workers.FindAsync(worker.Id);
            workerSync.Id = entity.ArticulId;
            _synchronizationModelCreator.Builder.AddNew(workerSync, 111);
        }
        

        /// <summary>
        /// Shared by the item methods; the product lookup is required and the worker lookup is
        /// optional.
        /// </summary>
        private async Task<OrderItemSync> Map(OrderItem orderItem)
        {
            var product = await _dbContext.Products.FindAsync(orderItem.ProductId);
            var worker = await _dbContext.Workers.FindAsync(orderItem.WorkerId);
            var local = MapperHelper.Map(orderItem);
            local.ProductId = product.ArticulId;
            local.WorkerId = worker?.ArticulId;
            return local;
        }

        /// <summary>
        /// Creator, closer and courier lookups are all optional; each one that is missing gives a
        /// null id.
        /// </summary>
        private async Task<OrderSync> MapOrderToOrderSync(Order order)
        {
            var createdWorker = await _dbContext.Workers.FindAsync(order.WorkerCreateId);
            var closedWorkerId = await _dbContext.Workers.FindAsync(order.WorkerCloseId);
            var worker = await _dbContext.Workers.FindAsync(order.CourierId);

            var result = MapperHelper.Map(order);
            result.WorkerCreateId = createdWorker?.ArticulId;
            result.WorkerCloseId = closedWorkerId?.ArticulId;
            result.CourierId = worker?.ArticulId;
            return result;
        }
    }
}
