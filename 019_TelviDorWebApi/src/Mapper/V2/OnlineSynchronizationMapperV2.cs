/*
 * Maps domain entities to the same V2 DTOs as the offline mapper, then replaces each local worker
 * or product id with that entity's ArticulId, found by FindAsync on the context. Lookups run one
 * after another with one await each. An order with n items therefore costs 3 + 2n lookups in
 * MapOrderAndOrderItems. Some references are required and read without a null check, while others
 * are optional and become null when the entity is missing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.WebApi.Mapper.V2
{
    public class OnlineSynchronizationMapperV2 : IOnlineSynchronizationMapperV2
    {
        private readonly TelviDorDbContext _dbContext;

        public OnlineSynchronizationMapperV2(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// The creating worker must exist; a missing closing worker leaves WorkerClosedId null.
        /// </summary>
        public async Task<ShiftDto> MapShift(Shift shift)
        {
            var sync = shift.MapShift();
            Worker createdWorker =  await _dbContext.Workers.FindAsync(shift.CreatedShiftWorkerId);
            Worker closedWorekr = await _dbContext.Workers.FindAsync(shift.ClosedShiftWorkerId);
            sync.WorkerCreatedId = createdWorker.ArticulId;
            sync.WorkerClosedId = closedWorekr?.ArticulId;
            return sync;
        }

        /// <summary>
        /// The shift's worker must exist, as its ArticulId is read directly.
        /// </summary>
        public async Task<WorkerShiftDto> MapShift(WorkerShift shift)
        {
            var sync = shift.MapShift();
            var worker =  await _dbContext.Workers.FindAsync(shift.WorkerId);
            sync.WorkerId = worker.ArticulId;
            return sync;
        }

        /// <summary>
        /// No lookup is made: the passed worker's own ArticulId replaces the DTO id.
        /// </summary>
        public WorkerDto MapWorker(Worker worker)
        {
            var result =  worker.MapWorker();
            result.Id = worker.ArticulId;
            return result;
        }

        public async Task<OrderDto> MapOrderAndOrderItems(Order order)
        {
            List<OrderItemDto> orderItems = new List<OrderItemDto>();
            OrderDto orderDto = await MapOrder(order);
            foreach (var item in order.OrderItems)
            {
                var orderItem = await MapOrderItem(item);
                orderItems.Add(orderItem);
            }
            orderDto.OrderItems = orderItems;
            return orderDto;
        }

        /// <summary>
        /// Creator, closer and courier are all optional; each one that is missing gives a null id
        /// in the result.
        /// </summary>
        public async Task<OrderDto> MapOrder(Order order)
        {
            Worker createdWorker = await _dbContext.Workers.FindAsync(order.WorkerCreateId);
            Worker closedWorkerId = await _dbContext.Workers.FindAsync(order.WorkerCloseId);
            Worker worker = await _dbContext.Workers.FindAsync(order.CourierId);

            var result = order.MapOrder();
            result.WorkerCreatedId = createdWorker?.ArticulId;
            result.WorkerClosedId = closedWorkerId?.ArticulId;
            result.CourierId = worker?.ArticulId;
            return result;
        }

        /// <summary>
        /// The product must exist; the worker is optional and a missing one gives a null WorkerId.
        /// </summary>
        private async Task<OrderItemDto> MapOrderItem(OrderItem orderItem)
        {
            var product = await _dbContext.Products.FindAsync(orderItem.ProductId);
            var worker = await _dbContext.Workers.FindAsync(orderItem.WorkerId);
            var local = orderItem.MapOrderItem();
            local.ProductId = product.ArticulId;
            local.WorkerId = worker?.ArticulId;
            return local;
        }

        /// <summary>
        /// Built eagerly into a list, unlike the offline mapper; each item needs an existing
        /// product and has an optional worker.
        /// </summary>
        public async Task<IEnumerable<RemovedOrderItemDto>> MapRemovedOrderItems(IEnumerable<RemovedOrderItem> removedOrderItems)
        {
            var result = new List<RemovedOrderItemDto>();
            foreach (var item in removedOrderItems)
            {
                var product = await _dbContext.Products.FindAsync(item.ProductId);
                var worker = await _dbContext.Workers.FindAsync(item.WorkerId);
                var local = item.MapRemovedOrderItem();
                local.ProductId = product.ArticulId;
                local.WorkerId = worker?.ArticulId;
                result.Add(local);
            }

            return result;
        }

        /// <summary>
        /// The debt's worker must exist; its ArticulId goes into WorkerServerId.
        /// </summary>
        public async Task<OrderDebtDto> MapOrderDebt(OrderDebt orderDebt)
        {
            Worker worker = await _dbContext.Workers.FindAsync(orderDebt.WorkerId);
            var debt = orderDebt.MapOrderDebt();
            debt.WorkerServerId = worker.ArticulId;
            return debt;
        }
    }
}
