/*
 * Declares ways to compute ingredient consumption lists: from an order, from a worker personal
 * order, from one product and quantity, or from several products at once.
 */
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IIngredientConsumptionService
    {
        Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByOrderId(int orderId);
        Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByWorkerPersonalOrderId(int workerPersonalOrderId);
        Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByProductId(int productId, decimal quantity);
        /// <summary>
        /// Batch overload: the dictionary keys are product ids, so each product appears once with
        /// one decimal quantity.
        /// </summary>
        Task<IEnumerable<IngredientConsumption>> GenerateConsumptionByProductId(Dictionary<int, decimal> productIdAndQuantity);
    }
}
