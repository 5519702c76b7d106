/*
 * Recalculates inventory by income id when an income is created or deleted.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Inventory
{
    public interface IInventoryRecalculation
    {
        Task RecalculateWhenIncomeDeleted(int incomeId);
        Task RecalucateWhenIncomeCreated(int incomeId);
    }
}
