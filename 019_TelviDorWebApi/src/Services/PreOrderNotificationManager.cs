/*
 * Applies preorder decisions by turning them into scheduled jobs. Settings come from the first
 * PreOrderSetting row and preorders from the database context. Accept, Postpone and
 * RegisterNotification call the job scheduler, and the scheduled auto-accept or notification jobs
 * do the actual work later. UnRegisterNotification and Postpone clear both jobs of a preorder
 * before anything new is scheduled.
 */
using System;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services
{
    public class PreOrderNotificationManager : IPreOrderNotificationManager
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IPreOrderJobScheduler _preOrderJobScheduler;
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ILogger<PreOrderNotificationManager> _logger;

        public PreOrderNotificationManager(TelviDorDbContext dbContext, 
            IPreOrderJobScheduler preOrderJobScheduler,
            IHubContext<CommonHub> hubContext,
            ILogger<PreOrderNotificationManager> logger)
        {
            _dbContext = dbContext;
            _preOrderJobScheduler = preOrderJobScheduler;
            _hubContext = hubContext;
            _logger = logger;
        }

        public async Task<Result> Accept(int preOrderId, int workerId)
        {
            _logger.LogInformation($"Предзаказ {preOrderId} был принят сотрудником {workerId}");

            // A preorder that already has an order id counts as accepted and is refused.
            var orderExist = await _dbContext.PreOrders.AnyAsync(t => t.Id == preOrderId && t.OrderId.HasValue);
            if (orderExist)
            {
                return Result.CreateFail(Constants.PreOrderAlreadyAccepted);
            }
            
            // Manual acceptance reuses the auto-accept job, scheduled for now with the accepting
            // worker's id, so both paths accept in the same way.
            await _preOrderJobScheduler.RegisterPreOrderAutoAccept(preOrderId, DateTime.Now, workerId);

            return Result.Success;
        }

        public async Task<Result<PreOrderPostponeResultDto>> Postpone(int preOrderId)
        {
            // The loaded preorder is used only to check that it exists; the result carries just
            // the id and time.
            var preOrder = await _dbContext
                .PreOrders
                .Include(t => t.Customer)
                .Include(t => t.CustomerAddress)
                .FirstOrDefaultAsync(t => t.Id == preOrderId);

            if (preOrder == null)
            {
                _logger.LogError($"Pre order with id {preOrderId} not found");
                return Result<PreOrderPostponeResultDto>.CreateFail(Constants.EntityNotFound);
            }

            var preOrderSetting = await _dbContext.PreOrderSetting.FirstOrDefaultAsync();

            // Example: with a 15-minute re-notification interval at 10:00:20, the next
            // notification is 10:15:20. The scheduler trims it to 10:15:00.
            var nextNotificationDate = DateTime.Now.AddMinutes(preOrderSetting.ReNotificationInterval.TotalMinutes);

            // Clearing both jobs also cancels a pending auto-accept, so a postponed preorder is
            // only notified again.
            await _preOrderJobScheduler.UnRegisterAllJob(preOrderId);
            
            await _preOrderJobScheduler.RegisterPreOrderNotification(preOrderId, nextNotificationDate);

            var resultDto = new PreOrderPostponeResultDto
            {
                PreOrderId = preOrderId,
                NextNotificationTime = nextNotificationDate,
            };

            return Result<PreOrderPostponeResultDto>.CreateSuccess(resultDto);
        }

        public async Task<Result> RegisterNotification(int preOrderId)
        {
            var preOrderSetting = await _dbContext.PreOrderSetting.FirstOrDefaultAsync();

            var preOrder = await _dbContext.PreOrders.FindAsync(preOrderId);

            // Both jobs are cleared first; when neither setting is on, the preorder ends up with
            // no job at all.
            await _preOrderJobScheduler.UnRegisterAllJob(preOrderId);

            // Auto-accept takes precedence, and notification is used only when auto-accept is off.
            if (preOrderSetting.AutoAccept)
            {
                // Example: reserved at 19:00 with 30 minutes before, the auto-accept job is set
                // for 18:30.
                await _preOrderJobScheduler.RegisterPreOrderAutoAccept(preOrderId, preOrder.ReservedAt.AddMinutes(-preOrderSetting.AutoAcceptBeforeReservedAt.TotalMinutes));
            }
            else if (preOrderSetting.Notify)
            {
                await _preOrderJobScheduler.RegisterPreOrderNotification(preOrderId, preOrder.ReservedAt.AddMinutes(-preOrderSetting.NotifyBefore.TotalMinutes));
            }
            
            return Result.Success;
        }

        public async Task<Result> UnRegisterNotification(int preOrderId)
        {
            await _preOrderJobScheduler.UnRegisterAllJob(preOrderId);
            
            return Result.Success;
        }
    }
}
