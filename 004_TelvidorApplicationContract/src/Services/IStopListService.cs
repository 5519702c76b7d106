/*
 * Declares reads of stop-list products, filtered by product text and category id, and a
 * per-product status change by a worker that returns a Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IStopListService
    {
        Task<IEnumerable<AvailableStopListProductDto>> GetAvailableStopListProducts();
        Task<IEnumerable<StopListProductDto>> GetAllStopListProducts(string product, int categoryId);
        Task<Result> CreateOrUpdateProductStopList(int productId, int workerId, UpdateStopListStatus updateStopListStatus);
        /// <summary>
        /// Same signature as IResetService.ClearStopList.
        /// </summary>
        Task ClearStopList();
    }
}
