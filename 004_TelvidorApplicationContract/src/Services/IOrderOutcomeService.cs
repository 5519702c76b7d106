/*
 * Declares building an OrderOutCome from an order or from a worker personal order, and restoring
 * ingredients and semi-products for either kind of id.
 */
using TelviDor.Domain.Entities;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderOutcomeService
    {
        Task<OrderOutCome> MakeOutcomeByOrderId(int orderId);
        Task<OrderOutCome> MakeOutcomeByPersonalWorkerOrderId(int workerPersonalOrderId);
        Task RestoreIngredientsAndSemiProductsByOrderId(int orderId);
        Task RestoreIngredientsAndSemiProductsByWorkerPersonalOrderId(int workerPersonalOrderId);
    }
}
