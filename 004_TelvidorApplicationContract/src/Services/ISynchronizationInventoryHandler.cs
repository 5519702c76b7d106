/*
 * Declares create, update and cancel handling of synchronized inventories. Each returns the
 * InventoryWriteoff entity wrapped in a Result, and cancel takes the shared SynchronizationCancel
 * model.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISynchronizationInventoryHandler
    {
        Task<Result<InventoryWriteoff>> CreateInventory(Telvidor.Application.Contract.Models.SynchronizationInventory synchronizationInventory);
        Task<Result<InventoryWriteoff>> UpdateInventory(Telvidor.Application.Contract.Models.SynchronizationInventoryUpdate synchronizationInventoryUpdate);
        Task<Result<InventoryWriteoff>> CancelInventory(Telvidor.Application.Contract.Models.SynchronizationCancel synchronizationCancel);
    }
}
