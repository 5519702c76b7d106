/*
 * Quartz job that reminds pre-order staff about an upcoming pre-order. It loads the pre-order with
 * its customer and address, the pre-order settings and, for hall orders, the table and hall
 * titles. It then works out whether the order can still be postponed and sends a
 * PreOrderNotification to the "PreOrder" SignalR group. If the pre-order is missing, that is
 * logged and nothing is sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Hubs;
using Telvidor.Application.Extensions;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace TelviDor.WebApi.Job
{
    public class PreOrderNotificationJob : IJob
    {
        private readonly ILogger<PreOrderNotificationJob> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public PreOrderNotificationJob(ILogger<PreOrderNotificationJob> logger,
            IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            var preOrderId = int.Parse(context.JobDetail.JobDataMap["id"].ToString()!);

            using var scope = _serviceScopeFactory.CreateScope();
            
            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();
            using var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
            
            
            var preOrder = await db.PreOrders
                .Include(t => t.Customer)
                .Include(t => t.CustomerAddress)
                .FirstOrDefaultAsync(t => t.Id == preOrderId);

            if (preOrder is null)
            {
                _logger.LogError($"Pre order with id {preOrderId} not found");
                return;
            }

            var orderSetting = await db.PreOrderSetting.FirstOrDefaultAsync();


            // The titles stay empty for orders that are not hall orders.
            string tableTitle = string.Empty;
            string hallTitle = string.Empty;

            if (preOrder.OrderType == OrderType.Hall)
            {
                // The query projects only the table id, the title and the hall title, so it
                // doesn't load whole table and hall entities.
                var tableWithHall = await db.Tables.Select(t => new
                    {
                        t.Id,
                        t.Title,
                        Hall = t.Hall.Title
                    })
                    .FirstOrDefaultAsync(t => t.Id == preOrder.TableModelId);

                tableTitle = tableWithHall.Title;
                hallTitle = tableWithHall.Hall;
            }

            // Postponing is allowed only before ReservedAt minus the setting's cut-off, compared
            // with local time. For a reservation at 18:00 with a 30-minute cut-off, it is true at
            // 17:20 and false from 17:30 on.
            var canPostpone = preOrder.ReservedAt.AddMinutes(-orderSetting.UnableToPostponeLeftTime.TotalMinutes) >
                              DateTime.Now;

            // Address and phone are null when the pre-order has no customer or address. The
            // prepayment total is read through a database extension keyed by the pre-order id.
            var notifyDto = new PreOrderNotificationDto()
            {
                PreOrderId = preOrderId,
                CustomerAddress = preOrder.CustomerAddress?.Address,
                CustomerPhoneNumber = preOrder.Customer?.PhoneNumber,
                OrderType = preOrder.OrderType,
                ReservedAt = preOrder.ReservedAt,
                TableTitle = tableTitle,
                HallTitle = hallTitle,
                CanPostpone = canPostpone,
                Comment = preOrder.Comment,
                Total = preOrder.Total,
                PrePaymentAmount = await db.GetPreOrderPrepaymentsAmountByPreOrderId(preOrderId)
            };

            
            _logger.LogInformation($"Notify preorder {notifyDto.PreOrderId}");

            // Only clients in the PreOrder group receive this, unlike the broadcasts to all
            // clients in the other jobs.
            await hubContext.Clients.Group("PreOrder").SendAsync("PreOrderNotification", notifyDto);
        }
    }
}
