using System.Threading.Tasks;using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.WebApi.Services
{
    /// <summary>
    /// Creates, pays, checks and cancels Quavono payments for orders.
    /// </summary>
    public interface IQuavonoManager
    {
        Task<Result<QuavonoOrderDto>> CreateQuavonoOrder(int orderId);
        Task<Result> SendSms(int orderId);
        Task<Result<QuavonoPaymentResponse>> PayQuavonoOrder(QrOrderQuavonoPayment qrOrderQuavonoPayment);
        Task<Result> CancelPayment(int orderId, int workerId);
        Task<Result<QuavonoOrderStatusDto>> UpdateStatus(int orderId);
        /// <summary>
        /// Asks the provider for the payment status only; the order is not changed.
        /// </summary>
        Task<Result<QuavonoStatus>> GetStatus(int orderId);
        /// <summary>
        /// Creates the order and pays it in one call; opt is passed through as is.
        /// </summary>
        Task<Result<QuavonoCreateAndPayResponse>> CreateAndPay(int orderId, string opt);
        /// <summary>
        /// A failed check returns the product errors in a typed error result.
        /// </summary>
        Task<ResultWithError<object, ValidatedQuavonoOrderErrorResponseDto>> ValidateProducts(ValidateQuavonoOrderDto validateQuavonoOrderDto);
    }
}
