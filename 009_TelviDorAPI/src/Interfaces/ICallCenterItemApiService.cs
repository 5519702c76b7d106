/*
 * Declares asynchronous synchronization calls for categories and products, workers, warehouse
 * items, transaction categories and payment methods. Each call reports its outcome only as a bool,
 * with no error detail.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ICallCenterItemApiService
    {
        Task<bool> UpdateCategoriesAndProducts(CategoryAndProductSync syncObj);
        Task<bool> SynchronizeWorkers();
        Task<bool> SynchronizeWarehouseItems(WarehouseItemSyncParam warehouseItemSyncParam);
        Task<bool> SynchronizeTransactionCategories();
        Task<bool> SynchronizePaymentMethods();
    }
}
