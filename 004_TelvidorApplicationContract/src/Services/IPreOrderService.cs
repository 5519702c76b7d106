/*
 * Declares pre-order handling: create and update from the same request DTO, cancel, list active
 * pre-orders, read one by id, and accept one into an order. Acceptance returns IOrderResponse, as
 * order creation does.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IPreOrderService
    {
        Task<Result<PreOrderResponse>> Create(PreOrderRequestDto preOrderRequestDto);
        Task<Result<PreOrderResponse>> Update(PreOrderRequestDto preOrderRequestDto);
        Task<Result> Cancel(CancelPreOrderRequest cancelPreOrderRequest);
        Task<List<PreOrderDisplayDto>> GetActivePreOrders();
        Task<PreOrderGetDto> GetPreOrder(int preOrderId);
        /// <summary>
        /// workerId is nullable, so an acceptance may name no worker.
        /// </summary>
        Task<Result<IOrderResponse>> AcceptPreOrder(int preOrderId, int? workerId);
    }
}
