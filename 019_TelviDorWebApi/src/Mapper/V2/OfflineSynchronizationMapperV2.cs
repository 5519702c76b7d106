/*
 * Turns domain entities into V2 contract DTOs using only the entities' own mapping extension
 * methods. Ids stay local and no database lookup is made; the constructor ignores its context.
 * Results are wrapped in already completed tasks, and MapWorker returns its DTO directly.
 */
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;

namespace TelviDor.WebApi.Mapper.V2
{
    public class OfflineSynchronizationMapperV2 : IOfflineSynchronizationMapperV2
    {
        public OfflineSynchronizationMapperV2(TelviDorDbContext dbContxet)
        {
        }

        public Task<Synchronization.Api.Contracts.Models.V2.OrderDto> MapOrder(Order order)
        {
            return Task.FromResult(order.MapOrder());
        }

        public Task<Synchronization.Api.Contracts.Models.V2.OrderDto> MapOrderAndOrderItems(Order order)
        {
            Synchronization.Api.Contracts.Models.V2.OrderDto orderDto = order.MapOrder();
            // Items are mapped eagerly into a new list, so later additions to or removals from
            // order.OrderItems do not change the DTO.
            var orderItems = order.OrderItems.Select(s => s.MapOrderItem()).ToList();
            orderDto.OrderItems = orderItems;
            return Task.FromResult(orderDto);
        }

        public Task<Synchronization.Api.Contracts.Models.V2.OrderDebtDto> MapOrderDebt(OrderDebt orderDebt)
        {
            return Task.FromResult(orderDebt.MapOrderDebt());
        }

        public Task<System.Collections.Generic.IEnumerable<Synchronization.Api.Contracts.Models.V2.RemovedOrderItemDto>> MapRemovedOrderItems(System.Collections.Generic.IEnumerable<RemovedOrderItem> removedOrderItems)
        {
            // Select is deferred: each removed item is mapped only when the caller enumerates the
            // result, and mapped again on every enumeration.
            return Task.FromResult(removedOrderItems.Select(s => s.MapRemovedOrderItem()));
        }

        public Task<Synchronization.Api.Contracts.Models.V2.ShiftDto> MapShift(Shift shift)
        {
            return Task.FromResult(shift.MapShift());
        }

        public Task<Synchronization.Api.Contracts.Models.V2.WorkerShiftDto> MapShift(WorkerShift shift)
        {
            return Task.FromResult(shift.MapShift());
        }

        public Synchronization.Api.Contracts.Models.V2.WorkerDto MapWorker(Worker worker)
        {
            return worker.MapWorker();
        }
    }
}
