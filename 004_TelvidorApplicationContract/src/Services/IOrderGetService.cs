/*
 * Declares order reads: one order with its removed items, kitchen positions filtered by products,
 * ready state and a minute count, kitchen positions of one order, awaiting tables, Quavono data
 * and the print DTO.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderGetService
    {
        Task<OrderWithRemovedOrderItemDto> GetOrderById(int id);
        /// <summary>
        /// productId is a sequence despite its singular name, so several products are filtered in
        /// one call.
        /// </summary>
        Task<IEnumerable<OrderedProductDto>> GetUIKitchenPositions(IEnumerable<int> productId, bool readyState, int lastNMinutes);
        Task<IEnumerable<OrderedProductDto>> GetGetUIKitchenPositionsByOrderId(int orderId);
        Task<IEnumerable<AwatingTableDto>> GetAwaitingTables();
        Task<Result<QuavonoDataDto>> GetQuavonoData(int orderId);
        /// <summary>
        /// What a pre-cheque prints of the order; EntityNotFound for an unknown id.
        /// </summary>
        Task<Result<OrderPrintDto>> GetPrintOrderDto(int id);
    }
 }
