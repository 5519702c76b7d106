/*
 * Holds kitchen data per order id in a concurrent dictionary that callers can read directly. It
 * also supports adding and removing entries by id, and printing the positions of one id while
 * notifying the desktop kitchen.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IKitchenItemHolder
    {
        ConcurrentDictionary<int, KitchenItemDataHolder> OrderIdToKitchenModel { get; }

        void Remove(int id);

        void Add(int id, KitchenItemDataHolder model);

        Task PrintPositionsAndNotifyDesktopKitchen(int id);

    }
}
