/*
 * Second-version mapper that returns contract DTOs from each call instead of bare Tasks.
 */
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Mapper.V2
{
    public interface ISynchronizationMapperV2
    {
        /// <summary>
        /// MapWorker is the only synchronous member.
        /// </summary>
        WorkerDto MapWorker(Worker worker);
        Task<OrderDto> MapOrder(Order order);
        Task<OrderDto> MapOrderAndOrderItems(Order order);
        Task<IEnumerable<RemovedOrderItemDto>> MapRemovedOrderItems(IEnumerable<RemovedOrderItem> removedOrderItems);
        Task<OrderDebtDto> MapOrderDebt(OrderDebt orderDebt);
        Task<ShiftDto> MapShift(Shift shift);
        /// <summary>
        /// Overloaded on Shift versus WorkerShift, with a separate DTO type for each.
        /// </summary>
        Task<WorkerShiftDto> MapShift(WorkerShift shift);
    }
}
