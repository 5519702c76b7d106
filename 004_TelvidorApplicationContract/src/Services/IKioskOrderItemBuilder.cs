using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    /// <summary>
    /// Turns kiosk order item DTOs into domain OrderItem entities asynchronously, wrapping the list
    /// in a Result.
    /// </summary>
    public interface IKioskOrderItemBuilder
    {
        Task<Result<List<OrderItem>>> Build(IEnumerable<KioskOrderItemDto> items);
    }
}
