using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System;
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
    }
}
