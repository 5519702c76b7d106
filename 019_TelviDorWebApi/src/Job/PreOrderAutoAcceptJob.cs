/*
 * Quartz job that accepts a pre-order automatically and spreads the news. It turns the pre-order
 * into an order through the pre-order service and prints a kitchen ticket. It then notifies the
 * kitchen desktop and the TV display, asks clients to reload the table for hall orders, and
 * broadcasts that the pre-order was accepted. All of this runs in one DI scope created per run. If
 * acceptance fails, the error is logged and nothing is printed or sent.
 */
using System;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Models.Request;
using TelviDor.WebApi.Services;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Printing.Services;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace TelviDor.WebApi.Job
{
    public class PreOrderAutoAcceptJob: IJob
    {
        private readonly ILogger<PreOrderAutoAcceptJob> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public PreOrderAutoAcceptJob(ILogger<PreOrderAutoAcceptJob> logger,
            IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
        }
        
        public async Task Execute(IJobExecutionContext context)
        {
            var preOrderId = int.Parse(context.JobDetail.JobDataMap["id"].ToString()!);
            // The worker id is optional: a null or non-numeric value leaves it 0, and acceptance
            // then receives null instead of 0.
            int.TryParse(context.JobDetail.JobDataMap["workerId"]?.ToString()!, out var workerId);

            using var scope = _serviceScopeFactory.CreateScope();
            var notificationManager = scope.ServiceProvider.GetRequiredService<INotificationManager>();
            var preOrderService = scope.ServiceProvider.GetRequiredService<IPreOrderService>();
            var kitchenPrintService = scope.ServiceProvider.GetRequiredService<IKitchenPrintService>();


            var acceptResult = await preOrderService.AcceptPreOrder(preOrderId, workerId == 0 ? null : workerId);

            if (!acceptResult.IsSuccess)
            {
                _logger.LogError(
                    $"Something went wrong while accept pre order {acceptResult.ErrorCode}-{acceptResult.Message} preOrderId = {preOrderId}");
                return;
            }

            var createdOrder = acceptResult.Value;

            // The creating worker's name fills two slots of the kitchen data. GenerateKitchenModel
            // then builds the print model from it using the database context.
            var orderKitchenModel = new OrderKitchenData(createdOrder.CreatedAt, null, createdOrder.OrderNumber,
                createdOrder.WorkerCreatedName, createdOrder.WorkerCreatedName, createdOrder.TableTitle,
                createdOrder.HallTitle,
                createdOrder.TableModelId, createdOrder.OrderType, createdOrder.OrderItems);

            var db= scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

            var printModel = await db.GenerateKitchenModel(orderKitchenModel);

            kitchenPrintService.Print(printModel);

            // The kitchen notification gets the same order items and the raw workerId, which stays
            // 0 when none was given.
            await notificationManager.NotifyKitchenDesktopOrderCreatedOrUpdated(
                new OrderItemChangingEntity(new OrderItemChangingEntityModel(
                    createdOrder.OrderId,
                    createdOrder.TableModelId,
                    createdOrder.OrderNumber,
                    createdOrder.Total,
                    createdOrder.CreatedAt,
                    createdOrder.OrderType,
                    null,
                    true,
                    null,
                    false)), OrderItemContainer.Create(createdOrder.OrderItems),
                workerId);


            await notificationManager.NotifyTvNewOrder(new OrderForTvRequest(createdOrder.CreatedAt,
                createdOrder.OrderNumber, createdOrder.OrderId, false, createdOrder.OrderType));

            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();

            // Only hall orders have a table to reload. For them TableModelId is cast to int, so it
            // must be set.
            if (createdOrder.OrderType == OrderType.Hall)
            {
                await hubContext.Clients.All.SendAsync("ReloadTable", new ReloadTablMessageDto()
                {
                    TableId = (int)createdOrder.TableModelId
                });
            }

            // This is sent to all clients after every other step and carries the pre-order id
            // rather than the new order id.
            await hubContext.Clients.All.SendAsync("PreorderAccepted",
                new PreOrderAcceptNotification(preOrderId));
            await db.DisposeAsync();
        }
    }
}
