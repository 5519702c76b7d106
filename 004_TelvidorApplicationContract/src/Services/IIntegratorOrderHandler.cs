/*
 * Order operations for integrators: adding a payment and closing an order. One pair works by int
 * order id and returns a plain Result; the other works by sync Guid and returns a
 * QrchikAppliedCommand with the order and table ids.
 */
using TelviDor.Shared.Responses;
using System;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IIntegratorOrderHandler
    {
        Task<Result> AddPaymentToOrder(int orderId, decimal amount, int paymentMethodId);
        Task<Result> CloseOrder(int orderId, int? workerId = null);
        Task<Result<QrchikAppliedCommand>> AddQrchikPayment(Guid orderSyncId, decimal amount, string paymentMethodGuidId, Guid paymentSyncId);
        Task<Result<QrchikAppliedCommand>> CloseQrchikOrder(Guid orderSyncId);
    }
}
