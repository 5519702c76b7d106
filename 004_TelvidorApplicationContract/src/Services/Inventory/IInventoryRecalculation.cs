/*
 * Declares recalculation for the creation or cancellation of an income or a movement, with each
 * method taking a single int id.
 */
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services.Inventory
{
    public interface IInventoryRecalculation
    {
        Task RecalculateWhenIncomeCanceled(int incomeId);
        Task RecalucateWhenIncomeCreated(int incomeId);
        Task RecalculateWhenMovementCanceled(int incomeId);
        Task RecalucateWhenMovementCreated(int incomeId);
    }
}
