using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO.Modifier;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    /// <summary>
    /// Builds OrderItemModifier entities asynchronously from modifier input DTOs for the given
    /// product id.
    /// </summary>
    public interface IOrderItemModifierFactory
    {
        Task<List<OrderItemModifier>> CreateAsync(IEnumerable<OrderItemModifierInputDto> modifierDtos, int productId);
    }
}
