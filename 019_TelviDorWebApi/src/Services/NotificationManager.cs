/*
 * Sends order and table events to SignalR clients of CommonHub and records kitchen events through
 * IKDSOutboxService. Some methods only broadcast and others only write outbox events.
 * NotifyKitchenDesktopOrderCreatedOrUpdated, NotifyDesktopOrderCompleted (outbox only on cancel)
 * and TableSwapped do both, and in each the broadcast runs before the outbox call. Broadcasts go
 * to all clients, the "TV" group or the "ExternalOrderGroup" group. Event names are string
 * literals that clients must subscribe to with exactly the same spelling.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Events;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Models.Request;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Services;
using Telvidor.Application.Extensions;
using DomainKDSMessageType = TelviDor.Domain.Entities.KDSMessageType;
using TelviDor.Domain.Entities;

namespace TelviDor.WebApi.Services;

public class NotificationManager : INotificationManager
{
    private readonly TelviDorDbContext _dbContext;
    private readonly IHubContext<CommonHub> _hubContext;
    private readonly IKDSOutboxService _kdsOutboxService;

    public NotificationManager(TelviDorDbContext dbContext, IHubContext<CommonHub> hubContext, IKDSOutboxService kdsOutboxService)
    {
        _dbContext = dbContext;
        _hubContext = hubContext;
        _kdsOutboxService = kdsOutboxService;
    }

    public async Task NotifyKitchenDesktopOrderCreatedOrUpdated(OrderItemChangingEntity orderItemChangingEntity, Telvidor.Application.Contract.Models.OrderItemContainer orderItemContainer, int? workerId)
    {
        // These stay empty when there is no table id or worker id. A lookup that finds no row
        // gives null instead.
        string workerName = string.Empty;
        string tableTitle = string.Empty;

        if (orderItemChangingEntity.TableModelId.HasValue)
            tableTitle = await _dbContext.Tables.Where(x => x.Id == orderItemChangingEntity.TableModelId)
                .Select(x => x.Title)
                .FirstOrDefaultAsync();

        // A lifted comparison on int?: a null, zero or negative workerId skips the worker lookup.
        if (workerId > 0)
        {
            workerName = await _dbContext.Workers
                .Where(x => x.Id == workerId)
                .Select(t => t.Name)
                .FirstOrDefaultAsync();
        }

        // The three ToKitchenPositions calls are awaited one after another inside the initializer,
        // which keeps the shared DbContext from running queries concurrently.
        var orderedProduct = new OrderedProductDto
        {
            Created = orderItemChangingEntity.CreatedAt,
            OrderId = orderItemChangingEntity.OrderId,
            OrderNumber = orderItemChangingEntity.OrderNumber,
            Total = orderItemChangingEntity.Total,
            KitchenComment = orderItemChangingEntity.KitchenComment,
            OrderType = orderItemChangingEntity.OrderType,
            TableNumber = tableTitle,
            IsNewOrder = orderItemChangingEntity.IsNewOrder,
            IsPersonalWorkerOrder = orderItemChangingEntity.IsPersonalWorkerOrder,
            NewCreatedItems = await _dbContext.ToKitchenPositions(orderItemContainer.NewCreatedOrderItems),
            UpdatedOrderItems = await _dbContext.ToKitchenPositions(orderItemContainer.UpdatedOrderItems),
            RemovedOrderItems = await _dbContext.ToKitchenPositions(orderItemContainer.RemovedOrderItem),
            WorkerFIO = workerName,
            IsYandex = orderItemChangingEntity.IsYandex
        };

        // IsNewOrder picks the outbox message type: NewCreated for a new order, Update otherwise.
        DomainKDSMessageType messageType = orderItemChangingEntity.IsNewOrder ? DomainKDSMessageType.NewCreated : DomainKDSMessageType.Update;

        // The broadcast runs first. If SendAsync throws, the outbox message is never enqueued.
        await _hubContext.Clients.All.SendAsync("OrderCreatedOrUpdated", orderedProduct);
        await _kdsOutboxService.EnqueueMessage(orderItemChangingEntity.OrderId, messageType, orderedProduct);
    }
    public Task NotifyTvNewOrder(OrderForTvRequest orderForTvRequest)
        => _hubContext.Clients.Group("TV")
            .SendAsync("NewOrderCreated", orderForTvRequest);

    public Task PrintOrder(PrintOrderRequest printOrderRequest)
        => _hubContext.Clients.All
            .SendAsync("PrintOrder", printOrderRequest);

    public Task ReloadTable(int tableId)
        => _hubContext.Clients.All.SendAsync("ReloadTable", new ReloadTablMessageDto(tableId));

    public Task UnionedTableSeparated(UnionedTableSeparatedEvent unionedTableSeparatedEvent)
        => _hubContext.Clients.All.SendAsync("UnionedTablesSeparated", unionedTableSeparatedEvent);

    /// <summary>
    /// On cancel, a Canceled outbox message lists every related product id as a removed item. The
    /// OrderCancelOrComplete broadcast goes out for both cancel and completion.
    /// </summary>
    public async Task NotifyDesktopOrderCompleted(int orderId, int? tableId, bool isCanceled, IEnumerable<int> unionedTablesIdList, IEnumerable<int> relatedProductsIdList)
    {
        if (isCanceled)
        {
            var orderedProduct = new OrderedProductDto
            {
                OrderId = orderId,
                ClosedAt = DateTime.Now,
                RemovedOrderItems = relatedProductsIdList.Select(t => new OrderedProductItemDto { ProductId = t })
            };

            await _kdsOutboxService.EnqueueMessage(orderId, DomainKDSMessageType.Canceled, orderedProduct);
        }

        await _hubContext.Clients.All.SendAsync(
                "OrderCancelOrComplete",
                new CancelOrCompleteOrderRequest
                {
                    OrderId = orderId,
                    TableId = tableId ?? 0,
                    UnionedTablesIdList = unionedTablesIdList,
                    IsCanceled = isCanceled
                });
    }

    /// <summary>
    /// Goes to all clients, not only the "TV" group, with an anonymous payload carrying just
    /// OrderId.
    /// </summary>
    public Task NotifyTvOrderCompleted(int orderId)
        => _hubContext.Clients.All
            .SendAsync("OrderClosedOrCanceled", new { OrderId = orderId });

    public async Task GuestItemsChangedTable(KitchenGuestItemChangedTableEvent guestItemChangedTableEvent)
    {
        // Keyed by the order the guest items came from, FromOrderId.
        await _kdsOutboxService.CreateOutboxEvent(guestItemChangedTableEvent, guestItemChangedTableEvent.FromOrderId, DomainKDSMessageType.GuestItemChangedTable);
    }

    public async Task KitchenTableUnioned(KitchenTableUnionedEvent kitchenTableUnionedEvent)
    {
        await _kdsOutboxService.CreateOutboxEvent(kitchenTableUnionedEvent, kitchenTableUnionedEvent.KitchenOrder.OrderId, DomainKDSMessageType.TableUnioned);
    }

    public async Task NotifyKitchenOrderSplitted(KitchenOrderItemRemovedAfterSplittedGuestEvent kitchenOrderItemRemovedAfterSplittedGuestEvent)
    {
        await _kdsOutboxService.CreateOutboxEvent(kitchenOrderItemRemovedAfterSplittedGuestEvent, kitchenOrderItemRemovedAfterSplittedGuestEvent.OrderId, DomainKDSMessageType.RemoveAfterSeparated);
    }

    public async Task TableSwapped(TableSwappedEvent tableSwappedEvent, StringValues connectionsId)
    {
        // When connection ids are given, those connections are left out of the broadcast. With
        // none, every client receives it. The outbox event below is written in both cases.
        if (connectionsId.Any())
            await _hubContext.Clients.AllExcept(connectionsId).SendAsync("RecieveSwapTable", tableSwappedEvent);
        else
            await _hubContext.Clients.All.SendAsync("RecieveSwapTable", tableSwappedEvent);

        await _kdsOutboxService.CreateOutboxEvent(tableSwappedEvent, tableSwappedEvent.OrderId, DomainKDSMessageType.TableSwapped);
    }

    public Task TableSplitted(OrderSpittedDto orderSpittedDto)
     => _hubContext.Clients.All.SendAsync("OrderSplitted", orderSpittedDto);

    public Task NotifyNewExternalOrder(ExternalOrderDto externalOrderDto)
        => _hubContext.Clients.Group("ExternalOrderGroup")
            .SendAsync("NewExternalOrder", externalOrderDto);

    public Task NewAwaitingTableOrder(AwatingTableDto awatingTableDto)
        => _hubContext.Clients.Group(("ExternalOrderGroup")).SendAsync("TableAwaiting", awatingTableDto);

    public Task AwaitingTableOrderReleased(AwatingTableReleasedDto awatingTableReleasedDto)
        => _hubContext.Clients.Group("ExternalOrderGroup").SendAsync("AwaitingTableReleased", awatingTableReleasedDto);

    /// <summary>
    /// Same "PrintOrder" event as PrintOrder, but sent only to "ExternalOrderGroup" and built from
    /// just the order id.
    /// </summary>
    public Task PrintOrderExternalGroup(int orderId)
        => _hubContext.Clients.Group("ExternalOrderGroup")
            .SendAsync("PrintOrder", new PrintOrderRequest(orderId));
}
