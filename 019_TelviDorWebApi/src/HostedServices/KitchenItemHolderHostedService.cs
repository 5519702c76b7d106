/*
 * Seeds the kitchen item holder once at startup with the last month's orders that are neither
 * cancelled nor paid. ExecuteAsync opens a DI scope to get the holder and the database context. It
 * then queries those orders with their table, hall, kitchen comment and items, and fetches the
 * creating workers' names in one batch. For each order it builds a kitchen print model, an item
 * container and an editable order record, and adds them under the order's Id. Nothing runs after
 * this pass.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Extensions;
using TelviDor.WebApi.Extenstions;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Services;
using OrderComment = TelviDor.Domain.Entities.OrderComment;

namespace TelviDor.WebApi.HostedServices
{
    public class KitchenItemHolderHostedService : BackgroundService
    {
        /// <summary>
        /// The holder and the context are resolved from a scope created per run instead of being
        /// injected into this long-lived service.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public KitchenItemHolderHostedService(IServiceScopeFactory serviceScopeFactory) =>
            _serviceScopeFactory = serviceScopeFactory;

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The scope is disposed when ExecuteAsync returns, so the context lives only for this
            // seeding pass.
            using var scope = _serviceScopeFactory.CreateScope();
            var kitchenItemHolder = scope.ServiceProvider.GetRequiredService<IKitchenItemHolder>();
            var context = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            // This uses local time, and orders created before this cutoff are never loaded.
            var oneMothAgo = DateTime.Now.AddMonths(-1);

            // TableTitle and HallTitle become empty strings for orders without a table, and
            // Comment is the first kitchen comment's content or null.
            var data = await context.Orders
                .Where(t => !t.IsCanceled &&
                            t.ExternalPaymentStatus == ExternalPaymentStatus.NotPayed &&
                            t.Created >= oneMothAgo)
                .Select(t => new
                {
                    t.Id,
                    CreatedAt = t.Created,
                    t.OrderNumber,
                    t.OrderType,
                    TableTitle = t.TableModelId != null ? t.TableModel.Title : "",
                    t.TableModelId,
                    HallTitle = t.TableModelId != null ? t.TableModel.Hall.Title : "",
                    Comment = t.OrderComments.Where(t => t.CommentType == OrderCommentType.Kitchen)
                        .Select(t => t.Content)
                        .FirstOrDefault(),
                    t.OrderItems,
                    WorkerId = t.WorkerCreateId,
                    t.Total,
                    ExternalType = t.ExternalOrder
                })
                .ToListAsync();

            // With no matching orders the holder is left untouched.
            if (!data.Any())
                return;

            // The list can hold the same worker Id more than once, and Contains is applied to it
            // inside the Workers query.
            var workersIdList = data.Where(t => t.WorkerId.HasValue)
                .Select(t => t.WorkerId).ToList();

            var workerNames = await context.Workers
                .Where(t => workersIdList.Contains(t.Id))
                .ToDictionaryAsync(t => t.Id, t => t.Name);
            
            foreach (var item in data)
            {
                var items = await item.OrderItems.EnsureFromOrderItems(context);
                var worker = "";
                // An order without a worker looks up Id 0, and any failed lookup sets worker to
                // null rather than keeping the empty string.
                workerNames.TryGetValue(item.WorkerId.GetValueOrDefault(), out worker);

                // The worker name fills two parameters.
                var model = new OrderKitchenData(item.CreatedAt, item.Comment, item.OrderNumber,
                    worker, worker, item.TableTitle, item.HallTitle,
                    item.TableModelId, item.OrderType,
                    items);
                
                var printModel = await context.GenerateKitchenModel(model);

                var container = OrderItemContainer.Create(items, null);
                
                var redit = new OrderItemChangingEntityModel(item.Id, item.TableModelId, item.OrderNumber, item.Total,
                    item.CreatedAt,
                    item.OrderType, item.WorkerId, true, item.Comment,
                    item.ExternalType == ExternalOrderType.Yandex);

                var editEntity = new OrderItemChangingEntity(redit);

                // Entries are keyed by order Id, one per loaded order.
                kitchenItemHolder.Add(item.Id, new KitchenItemDataHolder
                {
                    KitchenPrintModel = printModel,
                    OrderItemChangingEntity = editEntity,
                    OrderItemContainer = container
                });
            }
        }
    }
}
