using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IKioskOrderService
    {
        /// <summary>
        /// The result carries KioskOrderCreatedDto, not the IOrderResponse returned by the regular
        /// create path.
        /// </summary>
        Task<Result<KioskOrderCreatedDto>> CreateOrder(KioskOrderDto kioskOrderDto);
        /// <summary>
        /// Links a local order to a Quavono order; every value arrives as a parameter.
        /// </summary>
        Task InitializeOrderWithQuavono(string evnovikOrderId, string quavonoOrderId, string checkoutUrl, string shortUrl, string otp, int synchronizationOrderId, int orderId);
        /// <summary>
        /// Payment details are passed in plainly; the method returns no Result.
        /// </summary>
        Task OrderSuccessfullyPayed(int orderId, int paymentId, string paymentSystem, string cardType, DateTime paymentTime);
        Task<KioskOrderCreatedDto> FindByIdempotencyId(string idempotencyId);
        Task<KioskOrderCreatedDto> GetOrder(int orderId);
        Task<int?> FindOrderIdByEvnovikOrderId(string evnovikOrderId);
        Task<IEnumerable<KioskOrderReconcileItem>> GetForReconcile(DateTime paidBefore, DateTime uncertainBefore, DateTime cancelBefore);
        Task SaveQuavonoOrder(int orderId, string evnovikOrderId, string quavonoOrderId, string checkoutUrl, string shortLink, int synchronizationOrderId);
        Task MarkPaymentAttempt(int orderId, string otp);
        Task MarkPaymentDeclined(int orderId);
        /// <summary>
        /// False when the order is no longer waiting for payment (for example canceled).
        /// </summary>
        Task<bool> MarkPaid(int orderId, KioskPaymentInfo payment);
        Task MarkFulfilled(int orderId);
        Task CancelUnpaid(int orderId, string comment);
    }
}
