/*
 * Declares asynchronous resets of the stop list and of order-number generators, either all of them
 * or the one for a given OrderType.
 */
using TelviDor.Domain.Entities;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IResetService
    {
        Task ClearStopList();
        Task ResetAllOrderNumberGenerators();
        Task ResetOrderNumberGeneratorByOrderType(OrderType orderType);
    }
}
