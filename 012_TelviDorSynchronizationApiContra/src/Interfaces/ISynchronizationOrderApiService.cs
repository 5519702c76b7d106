using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    /// <summary>
    /// Order lifecycle calls plus the Quavono installment-payment flow.
    /// </summary>
    public interface ISynchronizationOrderApiService
    {
        /// <summary>
        /// Returns Result, unlike the ResponseResult returned by the other calls.
        /// </summary>
        Task<Result> OrderCompleted(int orderId, OrderCompletedRequest orderCompletedRequest);
        Task<ResponseResult> TookByCourier(int orderId);
        Task<ResponseResult> OrderReady(ExternalOrderReadyDto externalOrderReadyDto);
        Task<ResponseResult> AssignOrder(CallCenterAttachOrderRequest callCenterAttachOrderRequest);
        Task<ResponseResult> UnAssignOrder(IEnumerable<int> orderIdList);
        Task<ResponseResult<QuavonoOrderDto>> CreateQuavonoOrder(OrderDto orderdto);
        /// <summary>
        /// Failure carries a typed QuavonoErrorDetail instead of a plain message.
        /// </summary>
        Task<ResponseResult<QuavonoCreateAndPayResponse, QuavonoErrorDetail>> CreateAndPayQuavonoOrder(CreateAndPayQuavonoOrderDto createAndPayQuavonoOrderDto);
        Task<ResponseResult<QuavonoPaymentResponse>> PayQuavonoOrder(QuavonoOrderPaymentDto quavonoOrderPaymentDto);
        /// <summary>
        /// Addressed by order articul id, not by order id.
        /// </summary>
        Task<ResponseResult> SendQuavonoSms(int orderArticulId);
        /// <summary>
        /// The order id is a string here, while the other Quavono calls take an int.
        /// </summary>
        Task<ResponseResult> QuavonoOrderPaymentAccepted(string orderId);
        /// <summary>
        /// A successful validation has no typed payload; only the error side is typed.
        /// </summary>
        Task<ResponseResult<object, ValidatedQuavonoOrderErrorResponseDto>> ValidateQuavonoOrder(ValidateQuavonoOrderDto validateQuavonoOrderDto);
        Task<ResponseResult<QuavonoCanceledResponse, QuavonoErrorDetail>> CancelQuavonoPayment(int orderId);
        Task<ResponseResult<QuavonoStatus>> GetQuavonoStatus(int orderId);
    }
}
