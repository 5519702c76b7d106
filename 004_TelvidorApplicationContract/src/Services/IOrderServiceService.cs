/*
 * Declares the lifecycle of a timed service tied to an order: create and start, or start; stop at
 * a given time; cancel; restore; time-limit and interval updates; modifications; a pre-cheque
 * check; and payment change.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderServiceService
    {
        Task<Result> UpdateTimeLimit(TimeLimitRequest timeLimitRequest);
        /// <summary>
        /// workerId defaults to null, so a stop can be requested without naming a worker, unlike
        /// RestoreService, which requires one.
        /// </summary>
        Task<Result<StopServiceResult>> StopService(int orderId, DateTime stopAt, int? workerId = null);
        Task<Result<StartServiceResponse>> StartService(int orderId);
        Task<Result> UpdateIntervals(IntervalUpdatingRequest intervalUpdatingRequest);
        Task<Result<IEnumerable<GetOrderServiceItemIntervalDto>>> AddModification(AddModificationRequest addModificationRequest);
        Task<Result<GetOrderServiceDto>> CreateAndStartService(StartServiceRequest startServiceRequest);
        /// <summary>
        /// Returns a plain bool rather than a Result.
        /// </summary>
        Task<bool> CanPrecheque(int orderId);
        Task<Result<StopServiceResult>> CancelService(int orderId, int? workerId);
        Task<Result<StopServiceResult>> RestoreService(int orderId, int workerId);
        Task<Result> ChangeOrderPayment(int orderId, int workerId, ChangeOrderPaymentDto changeOrderPaymentDto);
    }
}
