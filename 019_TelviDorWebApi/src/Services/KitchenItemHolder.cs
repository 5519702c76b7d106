/*
 * Keeps kitchen print data in memory, keyed by an int id, and prints it later on request. Add
 * stores or replaces the entry for an id. PrintPositionsAndNotifyDesktopKitchen takes the entry
 * out, sends its print model to the kitchen print service and, when both order parts are present,
 * notifies the kitchen desktop through a notification manager. Remove drops an entry without
 * printing. All three share only the concurrent dictionary.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Printing.Models;
using Telvidor.Printing.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    /// <summary>
    /// do not use db
    /// </summary>
    public class KitchenItemHolder : IKitchenItemHolder
    {
        private readonly IKitchenPrintService _kitchenPrintService;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        public ConcurrentDictionary<int, KitchenItemDataHolder> OrderIdToKitchenModel { get; }

        public KitchenItemHolder(IKitchenPrintService kitchenPrintService, IServiceScopeFactory serviceScopeFactory)
        {
            OrderIdToKitchenModel = new ConcurrentDictionary<int, KitchenItemDataHolder>();
            _kitchenPrintService = kitchenPrintService;
            _serviceScopeFactory = serviceScopeFactory;
        }

        public void Add(int id, KitchenItemDataHolder kitchenItemDataHolder)
        {
            // A second Add for the same id overwrites the earlier holder; the previous one is
            // discarded unprinted.
            OrderIdToKitchenModel.AddOrUpdate(id, kitchenItemDataHolder, (x, y) => kitchenItemDataHolder);
        }

        public async Task PrintPositionsAndNotifyDesktopKitchen(int id)
        {
            // Removing before printing means two concurrent calls for one id cannot both print,
            // since only one TryRemove gets the value; an unknown id does nothing.
            OrderIdToKitchenModel.TryRemove(id, out var data);
            if (data != null)
            {
                _kitchenPrintService.Print(data.KitchenPrintModel);
                if (data.OrderItemChangingEntity != null && data.OrderItemContainer != null)
                {
                    // The notification manager is resolved from a scope created here and disposed
                    // after the await, so its scoped dependencies live only for this one
                    // notification.
                    await using var scope = _serviceScopeFactory.CreateAsyncScope();
                    var notificationManager = scope.ServiceProvider.GetRequiredService<INotificationManager>();
                    await notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(data.OrderItemChangingEntity, data.OrderItemContainer);
                }
            }
        }

        public void Remove(int id)
        {
            // An id that is not present is ignored.
            OrderIdToKitchenModel.Remove(id, out var _);
        }
    }

    public class KitchenItemDataHolder
    {
        public KitchenPrintModel KitchenPrintModel { get; set; }
        public OrderItemChangingEntity OrderItemChangingEntity { get; set; }
        public OrderItemContainer OrderItemContainer { get; set; }
    }
}
