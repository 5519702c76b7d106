/*
 * Contract for pushing events to TV, kitchen and desktop clients and to printers. The events cover
 * new and completed orders, table reloads, guest items moving between tables, and tables being
 * united, separated, split or swapped. It also covers external orders and awaiting-table orders.
 * Every call returns a bare Task, so the caller receives no delivery result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Events;
using TelviDor.Shared.Models;
using Telvidor.Application.Contract.Models;
using Microsoft.Extensions.Primitives;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.WebApi.Models.Request;
using Order = TelviDor.Domain.Entities.Order;

namespace TelviDor.WebApi.Services
{
    public interface INotificationManager
    {
        Task NotifyTvNewOrder(OrderForTvRequest orderForTvRequest);

        /// <summary>
        /// workerId is optional and defaults to null.
        /// </summary>
        Task NotifyKitchenDesktopOrderCreatedOrUpdated(OrderItemChangingEntity orderItemChangingEntity, OrderItemContainer orderItemContainer, int? workerId = null);
        Task PrintOrder(PrintOrderRequest printOrderRequest);
        Task PrintOrderExternalGroup(int orderId);

        Task ReloadTable(int tableId);

        Task GuestItemsChangedTable(KitchenGuestItemChangedTableEvent guestItemChangedTableEvent);

        Task KitchenTableUnioned(KitchenTableUnionedEvent kitchenTableUnionedEvent);

        Task NotifyTvOrderCompleted(int orderId);

        /// <summary>
        /// The completion notice carries the table id, which is null when there is no table, and
        /// whether the order was canceled. It also carries the ids of the united tables and of
        /// related products.
        /// </summary>
        Task NotifyDesktopOrderCompleted(int orderId, int? tableId, bool isCanceled, IEnumerable<int> unionedTablesIdList, IEnumerable<int> relatedProductsIdList);

        Task UnionedTableSeparated(UnionedTableSeparatedEvent unionedTableSeparatedEvent);

        Task TableSplitted(OrderSpittedDto orderSpittedDto);

        /// <summary>
        /// The swap takes its connection ids as StringValues, which can hold one id or several.
        /// </summary>
        Task TableSwapped(TableSwappedEvent tableSwappedEvent, StringValues connectionsId);

        Task NotifyNewExternalOrder(ExternalOrderDto externalOrderDto);

        Task NewAwaitingTableOrder(AwatingTableDto awatingTableDto);

        Task AwaitingTableOrderReleased(AwatingTableReleasedDto awatingTableReleasedDto);

        Task NotifyKitchenOrderSplitted(KitchenOrderItemRemovedAfterSplittedGuestEvent kitchenOrderItemRemovedAfterSplittedGuestEvent);
    }
}
