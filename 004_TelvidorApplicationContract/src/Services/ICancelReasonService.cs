/*
 * Declares listing, creating, updating and deleting cancel reasons. Create and update share one
 * DTO, and update and delete address a reason by int id.
 */
using TelviDor.Shared.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ICancelReasonService
    {
        Task<IEnumerable<GetCancelReasonDisplayDto>> GetAll();
        Task CreateReason(CreateOrUpdateDeleteReasonDto dto);
        Task DeleteReason(int id);
        Task UpdateReason(int id, CreateOrUpdateDeleteReasonDto dto);
    }
}
