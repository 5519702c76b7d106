/*
 * Declares one call reporting a Quavono order as paid, keyed by a string guidId and carrying the
 * transaction and its time.
 */
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IQuavonoOrderService
    {
        Task<Result<QuavonoOrderPayedResponse>> OrderPayed(string guidId, string transaction, DateTime transactionTime);
    }
}
