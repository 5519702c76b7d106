/*
 * Restores running table services after start-up. It loads every started service item whose order
 * is still open, switches the table's relay back on, and for time-limited items rebuilds the rate
 * schedule and registers a Quartz job for the expected closing time. All work runs in one DI scope
 * created inside StartAsync, and the items share one database context, relay service and job
 * scheduler. FromInterval turns stored intervals into the schedule's interval data for
 * ServiceScheduleManager.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;
using Telvidor.Data.Schedule;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WebApi.HostedServices
{
    public class ServiceQuartzHostedService : CustomHostedService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public ServiceQuartzHostedService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var logger = scope.ServiceProvider.GetRequiredService<ILogger<ServiceQuartzHostedService>>();
                var serviceJobScheduler = scope.ServiceProvider.GetRequiredService<IOrderServiceJobScheduler>();
                var relayService = scope.ServiceProvider.GetRequiredService<IRelayService>();

                using (var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                {
                    // An order counts as open while Closed still holds DateTime.MinValue. The
                    // includes load the order's table for the relay step and each interval's
                    // tariff modification, which FromInterval reads.
                    var serviceItems = await db.OrderServiceItems
                        .Where(t => t.IsStarted)
                        .Where(t => t.Order.Closed == DateTime.MinValue)
                        .Include(t => t.Order)
                        .ThenInclude(o => o.TableModel)
                        .Include(f => f.Intervals)
                        .ThenInclude(t => t.TariffModification)
                        .ToListAsync();

                    // Each item has its own try, so a failing item's error is only logged and the
                    // items after it are still restored; start-up continues.
                    foreach (var serviceItem in serviceItems)
                    {
                        try
                        {
                            // Restore relay state
                            if (serviceItem.Order?.TableModel?.ChannelId > 0 && !serviceItem.Order.TableModel.IsDeleted)
                            {
                                await relayService.TurnOnAsync(serviceItem.Order.TableModel.ChannelId);
                                logger.LogInformation("Restored relay state for order {OrderId}, channel {ChannelId}", 
                                    serviceItem.OrderId, serviceItem.Order.TableModel.ChannelId);
                            }

                            if (serviceItem.TimeLimit.HasValue)
                            {
                                // The rate schedule supplies the service passed to the schedule
                                // manager and the timing step that each mapped interval receives.
                                var service = await db.GetRateSchedule(serviceItem.ServiceId);
                                var intervals = FromInterval(serviceItem.Intervals, service.TimingStep);
                                var schedule = new ServiceScheduleManager(service, serviceItem.IsStarted, serviceItem.TimeLimit, intervals, null);
                                
                                // ExpectedClosedAt is assumed to be set whenever a time limit
                                // exists; if it is null, the forced Value throws and the catch
                                // below ends this item's restore.
                                await serviceJobScheduler.RegisterServiceTimeLimitJob(serviceItem.OrderId, schedule.ExpectedClosedAt!.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the exception's text is logged, without the item's order id.
                            logger.LogError(ex.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps stored intervals to schedule data, each with the service's own timing step, in the
        /// same way as OrderServiceService does.
        /// </summary>
        public static IEnumerable<CustomOrderServiceItemIntervalData> FromInterval(IEnumerable<OrderServiceItemInterval> orderServiceItemIntervals, TimeSpan timingStep)
        {
            // Select is lazy, so the mapping runs only when the schedule manager or another caller
            // enumerates the result. A modification is attached only when TariffModificationId has
            // a value. Its TariffId is read from the navigation that StartAsync's ThenInclude
            // loads.
            return orderServiceItemIntervals.Select(interval => new CustomOrderServiceItemIntervalData(
                interval.Id,
                interval.StartedAt,
                interval.CompletedAt,
                interval.Price,
                "",
                interval.TariffId,
                timingStep,
                interval.TariffModificationId.HasValue ? new CustomTariffModification(
                    interval.TariffModificationId.Value,
                    interval.TariffModification?.Title,
                    interval.ModificationPrice,
                    interval.TariffModification.TariffId
                ) : null
            ));
        }
    }
}
