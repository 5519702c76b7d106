/*
 * Declares reading, creating, updating, cancelling, postponing and accepting pre-orders. Create
 * and update share one request DTO and one response type.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPreOrderApiService
    {
        Task<PreOrderGetDto> GetPreOrder(int id);
        Task<List<PreOrderDisplayDto>> GetActivePreOrders();
        Task<Result<PreOrderResponse>> CreatePreOrder(PreOrderRequestDto preOrder);
        Task<Result<PreOrderResponse>> UpdatePreOrder(PreOrderRequestDto preOrder);
        Task<Result> CancelPreOrder(CancelPreOrderRequest cancelPreOrderRequest);
        /// <summary>
        /// Takes only the pre-order id, so any new timing is decided by the implementation rather
        /// than passed by the caller.
        /// </summary>
        Task<Result<PreOrderPostponeResultDto>> PostponePreOrder(int id);
        Task<Result> AcceptPreOrder(int preOrderId);
    }
}
