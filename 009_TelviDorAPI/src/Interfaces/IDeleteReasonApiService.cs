using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Cancel reasons are addressed by integer id for delete and update.
    /// </summary>
    public interface IDeleteReasonApiService
    {
        /// <summary>
        /// Get all cancel reasons
        /// </summary>
        Task<IEnumerable<GetCancelReasonDisplayDto>> GetAllCancelReasons();

        /// <summary>
        /// Create a new cancel reason
        /// </summary>
        Task<Result> CreateReason(CreateOrUpdateDeleteReasonDto dto);

        /// <summary>
        /// Delete a cancel reason by ID
        /// </summary>
        Task<Result> DeleteReason(int id);

        /// <summary>
        /// Update an existing cancel reason
        /// </summary>
        Task<Result> UpdateReason(int id, CreateOrUpdateDeleteReasonDto dto);

        /// <summary>
        /// Synchronize reasons with server
        /// </summary>
        Task<Result> SynchronizeReasons();
    }
}
