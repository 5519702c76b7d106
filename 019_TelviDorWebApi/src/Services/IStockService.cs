/*
 * Contract for restoring an order's ingredients and for making a stock outcome by order id.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IStockService
    {
         Task RestoreIngredients(int orderId);

        Task MakeOutcomeByOrderId(int orderId);
    }
}
