/*
 * Manages the timed, tariff-billed service attached to an order. It creates and starts the
 * service, stops, cancels and restores it, and edits its intervals, time limit and tariff
 * modification; it also rewrites the payments of a closed order. Most service operations follow
 * one pattern: load the order's service item with its intervals, convert them with FromInterval,
 * build a fresh ServiceScheduleManager from the rate schedule, let it compute intervals and costs,
 * copy its results onto tracked entities and call SaveChangesAsync. The time-limit job and the
 * table relay are called only after that save has completed. The _scheduleManager field is
 * overwritten by each such call, so it only reflects the latest operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using Telvidor.Data.Schedule;
using Telvidor.Data.Schedule.Exceptions;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Enumerations;
using Telvidor.Application.Contract.Models;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.Extensions.DependencyInjection;

namespace Telvidor.Application.Services
{
    public class OrderServiceService : IOrderServiceService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IShiftService _shiftService;
        private readonly ILogger<OrderServiceService> _logger;
        private readonly IOrderServiceJobScheduler _orderServiceJobScheduler;
        private readonly IPaymentTransactionService _paymentTransactionService;
        private readonly IRelayService _relayService;
        /// <summary>
        /// Every method that uses this field assigns a new manager before reading it, so no value
        /// from an earlier call is ever used.
        /// </summary>
        private ServiceScheduleManager _scheduleManager;

        public OrderServiceService(TelviDorDbContext dbContext,
            IShiftService shiftService,
            ILogger<OrderServiceService> logger,
            IOrderServiceJobScheduler orderServiceJobScheduler,
            IPaymentTransactionService paymentTransactionService,
            IRelayService relayService)
        {
            _dbContext = dbContext;
            _shiftService = shiftService;
            _logger = logger;
            _orderServiceJobScheduler = orderServiceJobScheduler;
            _paymentTransactionService = paymentTransactionService;
            _relayService = relayService;
        }

        /// <summary>
        /// Resumes billing for an existing service item. It validates the item, opens an interval
        /// through the schedule manager and saves it, registers the time-limit job and powers the
        /// table relay. It then returns the item's non-cancelled intervals.
        /// </summary>
        public async Task<Result<StartServiceResponse>> StartService(int orderId)
        {
            // TariffModification is loaded with ThenInclude because FromInterval reads its
            // TariffId for every interval that has a modification.
            var orderServiceItem = await _dbContext.OrderServiceItems.Include(t => t.Intervals).ThenInclude(f => f.TariffModification).FirstOrDefaultAsync(f => f.OrderId == orderId);
            if (orderServiceItem == null)
                return Result<StartServiceResponse>.CreateFail(Constants.EntityNotFound);

            if (orderServiceItem.IsCanceled)
                return Result<StartServiceResponse>.CreateFail(Constants.ServiceCanceled);

            if (await _dbContext.IsOrderBlockedByQuavono(orderId))
                return Result<StartServiceResponse>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);

            var rateSchedule = await _dbContext.GetRateSchedule(orderServiceItem.ServiceId);

            // Set before the manager is built because IsStarted is passed to the
            // ServiceScheduleManager constructor below; the flag is persisted only by the later
            // SaveChangesAsync.
            orderServiceItem.IsStarted = true;

            var intervalsData = FromInterval(orderServiceItem.Intervals, rateSchedule.TimingStep);
            // Refuses to start once recorded time has reached the limit. Elapsed minutes of all
            // loaded intervals are summed and rounded up: with a 60-minute limit and intervals of
            // 30.2 and 29.5 minutes, 59.7 rounds to 60, and 60 <= 60 fails.
            if (orderServiceItem.TimeLimit.HasValue && orderServiceItem.TimeLimit.Value.TotalMinutes <= (int)Math.Ceiling(intervalsData.Sum(t => t.ElapsedTime.TotalMinutes)))
                return Result<StartServiceResponse>.CreateFail(Constants.TimeLimitIsOver);

            _scheduleManager = new ServiceScheduleManager(rateSchedule, orderServiceItem.IsStarted, orderServiceItem.TimeLimit, intervalsData);
            _scheduleManager.StartInterval();
            _scheduleManager.ObserveSchedule();

            var interval = _scheduleManager.CurrentInterval;
            // An interval the manager has just opened has Id 0, so the lookup finds no row and a
            // new entity is created; an existing id returns the tracked row, which is updated in
            // place.
            var orderServiceItemInterval = await _dbContext.OrderServiceItemIntervals.FindAsync(interval.Id);
            if (orderServiceItemInterval == null)
                orderServiceItemInterval = new OrderServiceItemInterval();

            orderServiceItemInterval.StartedAt = interval.StartedAt;
            orderServiceItemInterval.CompletedAt = interval.EndedAt;
            orderServiceItemInterval.ElapsedTime = interval.ElapsedTime;
            orderServiceItemInterval.Cost = interval.Cost;
            orderServiceItemInterval.Price = interval.Price;
            orderServiceItemInterval.TariffId = interval.TariffId;
            orderServiceItemInterval.ModificationPrice = interval.TariffModification?.Price ?? 0;
            orderServiceItemInterval.TariffModificationId = interval.TariffModification?.Id;
            orderServiceItemInterval.OrderServiceItemId = orderServiceItem.Id;

            // Only an entity created by the constructor above has key 0 and is not yet tracked, so
            // only that one is added to the set.
            if (orderServiceItemInterval.Id == 0)
            {
                _dbContext.OrderServiceItemIntervals.Add(orderServiceItemInterval);
            }

            await _dbContext.SaveChangesAsync();

            await _dbContext.Tariffs.FindAsync(interval.TariffId);

            // ExpectedClosedAt is read with .Value, so this relies on the manager providing a
            // close time whenever a time limit is set.
            if (orderServiceItem.TimeLimit.HasValue)
                await _orderServiceJobScheduler.RegisterServiceTimeLimitJob(orderServiceItem.OrderId, _scheduleManager.ExpectedClosedAt.Value);

            var order = await _dbContext.Orders
                .Include(o => o.TableModel)
                .FirstOrDefaultAsync(o => o.Id == orderId);

            // The null-conditional chain makes the comparison null, and so false, when the order
            // or its table is missing; a channel of 0 or less also leaves the relay alone.
            if (order?.TableModel?.ChannelId > 0)
                await _relayService.TurnOnAsync(order.TableModel.ChannelId);

            // Queried after the save so inserted intervals come back with their generated ids;
            // cancelled intervals are filtered out.
            var intervals = await _dbContext.OrderServiceItemIntervals.Where(interval => !interval.IsCanceled && interval.OrderServiceItemId == orderServiceItem.Id).Select(interval => new GetOrderServiceItemIntervalDto
            {
                Id = interval.Id,
                Price = interval.Price,
                StartedAt = interval.StartedAt,
                CompletedAt = interval.CompletedAt,
                TariffId = interval.TariffId,
                TariffTitle = interval.Tariff.Title,
                Mofication = interval.TariffModificationId.HasValue ? new GetOrderServiceItemIntervalMofication
                {
                    Id = interval.TariffModificationId.Value,
                    Price = interval.ModificationPrice,
                    Title = interval.TariffModification.Title,
                    TariffId = interval.TariffModification.TariffId,
                } : null
            }).ToListAsync();

            return Result<StartServiceResponse>.CreateSuccess(new StartServiceResponse
            {
                Intervals = intervals
            });
        }

        /// <summary>
        /// Ends billing at the given moment. The manager closes the open interval at dateTime, and
        /// its totals become the item's elapsed time and cost and the order's service cost.
        /// </summary>
        public async Task<Result<StopServiceResult>> StopService(int orderId, DateTime dateTime, int? workerId = null)
        {
            var orderServiceItem = await _dbContext.OrderServiceItems.Include(t => t.Intervals).ThenInclude(f => f.TariffModification).FirstOrDefaultAsync(f => f.OrderId == orderId);
            if (orderServiceItem == null)
                return Result<StopServiceResult>.CreateFail(Constants.EntityNotFound);
            // A stopped item yields a failure, so a second stop call changes nothing.
            if (!orderServiceItem.IsStarted)
                return Result<StopServiceResult>.CreateFail(Constants.ServiceAlreadyStopped);

            var order = await _dbContext.Orders
                .Include(o => o.TableModel)
                .FirstOrDefaultAsync(o => o.Id == orderId);

            var rateSchedule = await _dbContext.GetRateSchedule(orderServiceItem.ServiceId);
            var intervalsData = FromInterval(orderServiceItem.Intervals, rateSchedule.TimingStep);

            _scheduleManager = new ServiceScheduleManager(rateSchedule, orderServiceItem.IsStarted, orderServiceItem.TimeLimit, intervalsData);

            // The manager is built while the item is still flagged as started; the flag is cleared
            // only after StopWithObserve.
            _scheduleManager.StopWithObserve(dateTime);

            orderServiceItem.IsStarted = false;
            orderServiceItem.WorkerStoppedId = workerId;
            orderServiceItem.ElapsedTime = _scheduleManager.ElapsedTimeSpan;
            orderServiceItem.Cost = _scheduleManager.Cost;

            // The order keeps its own copy of the service cost: CancelService sets it to 0 and
            // RestoreService copies it back from the item.
            order.ServiceItemCost = _scheduleManager.Cost;

            // Intervals created by the manager during this call have Id 0 and are inserted as new
            // rows. For existing rows only end time, elapsed time and cost are overwritten, so
            // their start, tariff and modification stay as stored.
            foreach (var interval in _scheduleManager.Intervals)
            {
                if (interval.Id == 0)
                {
                    var orderServiceItemInterval = new OrderServiceItemInterval
                    {
                        CompletedAt = interval.EndedAt,
                        ElapsedTime = interval.ElapsedTime,
                        Cost = interval.Cost,
                        OrderServiceItemId = orderServiceItem.Id,
                        Price = interval.Price,
                        StartedAt = interval.StartedAt,
                        TariffId = interval.TariffId,
                        TariffModificationId = interval.TariffModification?.Id,
                        ModificationPrice = interval.TariffModification != null ? interval.TariffModification.Price : 0
                    };
                    _dbContext.OrderServiceItemIntervals.Add(orderServiceItemInterval);
                }
                else
                {
                    var orderServiceItemInterval = await _dbContext.OrderServiceItemIntervals.FindAsync(interval.Id);
                    orderServiceItemInterval.CompletedAt = interval.EndedAt;
                    orderServiceItemInterval.ElapsedTime = interval.ElapsedTime;
                    orderServiceItemInterval.Cost = interval.Cost;
                }
            }

            // Saved before the job and relay calls, so if the save throws, the time-limit job
            // stays registered and the table stays powered.
            await _dbContext.SaveChangesAsync();

            if (orderServiceItem.TimeLimit.HasValue)
                await _orderServiceJobScheduler.UnRegisterTimeLimitJob(orderId);

            if (order?.TableModel?.ChannelId > 0)
                await _relayService.TurnOffAsync(order.TableModel.ChannelId);

            return Result<StopServiceResult>.CreateSuccess(new StopServiceResult
            {
                OrderId = order.Id,
                TableId = order.TableModelId ?? 0,
            });
        }

        /// <summary>
        /// Applies per-interval edits from the request: cancelling completed intervals and
        /// switching their tariff modification. Ids that are not found, or that belong to another
        /// service item, are skipped without error.
        /// </summary>
        public async Task<Result> UpdateIntervals(IntervalUpdatingRequest intervalUpdatingRequest)
        {
            var orderServiceItem = await _dbContext.OrderServiceItems.FirstOrDefaultAsync(f => f.OrderId == intervalUpdatingRequest.OrderId);
            if (orderServiceItem == null)
                return Result.CreateFail(Constants.EntityNotFound);

            foreach (var intervalDto in intervalUpdatingRequest.Intervals)
            {
                var interval = await _dbContext.OrderServiceItemIntervals.FindAsync(intervalDto.Id);
                if (interval != null && interval.OrderServiceItemId == orderServiceItem.Id)
                {
                    if (intervalDto.IsCanceled && !interval.IsCanceled)
                    {
                        // Only an interval with an end time can be cancelled. The method returns
                        // here, before SaveChangesAsync, so this call saves none of the request's
                        // edits, including those already applied to earlier intervals.
                        if (!interval.CompletedAt.HasValue)
                            return Result.CreateFail(Constants.IntervalDoenstHaveCompletedDate);

                        interval.IsCanceled = true;
                        interval.CanceledAt = DateTime.Now;
                        interval.CanceledWorkerId = intervalUpdatingRequest.WorkerId;
                    }

                    // A null id in the request clears the modification. The price is refreshed
                    // only on completed intervals; an open interval keeps its earlier
                    // ModificationPrice. A modification that isn't found sets the price to 0.
                    if (interval.TariffModificationId != intervalDto.TariffModificationId)
                    {
                        interval.TariffModificationId = intervalDto.TariffModificationId;

                        if (interval.CompletedAt.HasValue)
                        {
                            var modification = await _dbContext.TariffModifications.FindAsync(interval.TariffModificationId);
                            interval.ModificationPrice = modification?.Price ?? 0;
                        }
                    }
                }
            }

            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        /// <summary>
        /// Replaces the item's time limit after the schedule manager accepts it. For a running
        /// item, the time-limit job is registered again with the new expected close time.
        /// </summary>
        public async Task<Result> UpdateTimeLimit(TimeLimitRequest timeLimitRequest)
        {
            var orderServiceItem = await _dbContext.OrderServiceItems.Include(t => t.Intervals).ThenInclude(t => t.TariffModification).FirstOrDefaultAsync(f => f.OrderId == timeLimitRequest.OrderId);
            if (orderServiceItem == null)
                return Result.CreateFail(Constants.EntityNotFound);

            // Any limit under five minutes, zero included, is rejected before the rate schedule is
            // loaded.
            if (timeLimitRequest.TimeLimit == TimeSpan.Zero || timeLimitRequest.TimeLimit < TimeSpan.FromMinutes(5))
                return Result.CreateFail(Constants.UnableSetService_MinimumTimeLimit5Minutes);

            if (await _dbContext.IsOrderBlockedByQuavono(timeLimitRequest.OrderId))
                return Result<StartServiceResponse>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);

            var rateSchedule = await _dbContext.GetRateSchedule(orderServiceItem.ServiceId);
            var intervalsData = FromInterval(orderServiceItem.Intervals, rateSchedule.TimingStep);
            _scheduleManager = new ServiceScheduleManager(rateSchedule, orderServiceItem.IsStarted, orderServiceItem.TimeLimit, intervalsData);

            try
            {
                // SetTimeLimit may throw the two exception types caught below; each becomes its
                // own failure result, and the new limit is then not saved.
                _scheduleManager.SetTimeLimit(timeLimitRequest.TimeLimit);

                // A stopped item gets no job here; StartService registers one from the stored
                // limit when the item is started again.
                if (orderServiceItem.IsStarted)
                {
                    await _orderServiceJobScheduler.RegisterServiceTimeLimitJob(orderServiceItem.OrderId, _scheduleManager.ExpectedClosedAt.Value);
                }
            }
            catch (TimeLimitMinimumDurationException)
            {
                return Result.CreateFail(Constants.TimeLimitMinimumDurationException);
            }
            catch (TimeLimitException)
            {
                return Result.CreateFail(Constants.TimeLimitException);
            }

            // Stored only after the manager, and for a running item the scheduler, have accepted
            // the new limit.
            orderServiceItem.TimeLimit = timeLimitRequest.TimeLimit;
            await _dbContext.SaveChangesAsync();

            return Result.Success;
        }

        /// <summary>
        /// Adds a tariff modification through the schedule manager, stores the interval changes it
        /// produces and returns the item's non-cancelled intervals.
        /// </summary>
        public async Task<Result<IEnumerable<GetOrderServiceItemIntervalDto>>> AddModification(AddModificationRequest addModificationRequest)
        {
            var orderServiceItem = await _dbContext.OrderServiceItems.Include(t => t.Intervals).ThenInclude(t => t.TariffModification).FirstOrDefaultAsync(f => f.OrderId == addModificationRequest.OrderId);
            if (orderServiceItem == null)
                return Result<IEnumerable<GetOrderServiceItemIntervalDto>>.CreateFail(Constants.EntityNotFound);

            if (await _dbContext.IsOrderBlockedByQuavono(addModificationRequest.OrderId))
                return Result<IEnumerable<GetOrderServiceItemIntervalDto>>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);

            // The modification's price and tariff id come from the stored modification; the
            // manager receives it with an empty title.
            var tariffModification = await _dbContext.TariffModifications.FindAsync(addModificationRequest.TariffModificationId);
            var rateSchedule = await _dbContext.GetRateSchedule(orderServiceItem.ServiceId);
            var intervalsData = FromInterval(orderServiceItem.Intervals, rateSchedule.TimingStep);
            _scheduleManager = new ServiceScheduleManager(rateSchedule, orderServiceItem.IsStarted, orderServiceItem.TimeLimit, intervalsData);

            _scheduleManager.AddModification(new CustomTariffModification(addModificationRequest.TariffModificationId, "", tariffModification.Price, tariffModification.TariffId));

            // Same persistence rule as in StopService: new intervals (Id 0) are inserted with
            // their modification and its price, and existing rows get only end time, elapsed time
            // and cost.
            foreach (var interval in _scheduleManager.Intervals)
            {
                if (interval.Id == 0)
                {
                    var orderServiceItemInterval = new OrderServiceItemInterval
                    {
                        CompletedAt = interval.EndedAt,
                        ElapsedTime = interval.ElapsedTime,
                        Cost = interval.Cost,
                        OrderServiceItemId = orderServiceItem.Id,
                        Price = interval.Price,
                        StartedAt = interval.StartedAt,
                        TariffId = interval.TariffId,
                        TariffModificationId = interval.TariffModification?.Id,
                        ModificationPrice = interval.TariffModification != null ? interval.TariffModification.Price : 0
                    };
                    _dbContext.OrderServiceItemIntervals.Add(orderServiceItemInterval);
                }
                else
                {
                    var orderServiceItemInterval = await _dbContext.OrderServiceItemIntervals.FindAsync(interval.Id);
                    orderServiceItemInterval.CompletedAt = interval.EndedAt;
                    orderServiceItemInterval.ElapsedTime = interval.ElapsedTime;
                    orderServiceItemInterval.Cost = interval.Cost;
                }
            }

            await _dbContext.SaveChangesAsync();

            var intervals = await _dbContext.OrderServiceItemIntervals.Where(interval => !interval.IsCanceled && interval.OrderServiceItemId == orderServiceItem.Id).Select(interval => new GetOrderServiceItemIntervalDto
            {
                Id = interval.Id,
                Price = interval.Price,
                StartedAt = interval.StartedAt,
                CompletedAt = interval.CompletedAt,
                TariffId = interval.TariffId,
                TariffTitle = interval.Tariff.Title,
                Mofication = interval.TariffModificationId.HasValue ? new GetOrderServiceItemIntervalMofication
                {
                    Id = interval.TariffModificationId.Value,
                    Price = interval.ModificationPrice,
                    Title = interval.TariffModification.Title,
                } : null
            }).ToListAsync();

            return Result<IEnumerable<GetOrderServiceItemIntervalDto>>.CreateSuccess(intervals);
        }

        /// <summary>
        /// Converts stored intervals into the data type the schedule manager takes, giving each one
        /// the rate schedule's timing step and an empty title. A modification is built only when
        /// the interval has a modification id. Its price is the interval's stored
        /// ModificationPrice, not the modification's current price. TariffId is read from the
        /// TariffModification navigation, so callers must load it. The Select is deferred, so the
        /// objects are built when the result is enumerated.
        /// </summary>
        IEnumerable<CustomOrderServiceItemIntervalData> FromInterval(IEnumerable<OrderServiceItemInterval> orderServiceItemIntervals, TimeSpan timingStep)
        {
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

        /// <summary>
        /// Creates the order's service item already started, with a first interval produced by the
        /// schedule manager. It then registers the time-limit job, powers the relay and returns the
        /// item as a DTO.
        /// </summary>
        public async Task<Result<GetOrderServiceDto>> CreateAndStartService(StartServiceRequest startServiceRequest)
        {
            // An order may hold only one service item; the other methods look it up by OrderId
            // with FirstOrDefaultAsync.
            if (await _dbContext.OrderServiceItems.AnyAsync(f => f.OrderId == startServiceRequest.OrderId))
                return Result<GetOrderServiceDto>.CreateFail(Constants.OrderAlreadyHasServiceItem);

            if (await _dbContext.IsOrderBlockedByQuavono(startServiceRequest.OrderId))
                return Result<GetOrderServiceDto>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);

            // A missing limit is accepted; a given limit must be at least five minutes, the same
            // minimum UpdateTimeLimit applies.
            if (startServiceRequest.TimeLimit.HasValue
                 && startServiceRequest.TimeLimit.Value < TimeSpan.FromMinutes(5))
                return Result<GetOrderServiceDto>.CreateFail(Constants.UnableSetService_MinimumTimeLimit5Minutes);

            var service = await _dbContext.Services.FindAsync(startServiceRequest.ServiceId);
            var rateSchedule = await _dbContext.GetRateSchedule(startServiceRequest.ServiceId);

            var order = await _dbContext.Orders
                .Include(o => o.TableModel)
                .FirstOrDefaultAsync(o => o.Id == startServiceRequest.OrderId);

            order.HasService = true;

            // MinimumDuration and UseServicePercentage are copied onto the item from the rate
            // schedule and the service at creation time.
            var serviceItem = new OrderServiceItem
            {
                IsStarted = true,
                TimeLimit = startServiceRequest.TimeLimit,
                OrderId = startServiceRequest.OrderId,
                ServiceId = startServiceRequest.ServiceId,
                CreatedAt = DateTime.Now,
                WorkerStartedId = startServiceRequest.WorkerId,
                MinimumDuration = rateSchedule.MinimumDuration,
                UseServicePercentage = service.UseServicePercentage
            };

            // Starts from an empty interval list with the started flag set. A requested
            // modification is added before ObserveSchedule, so it is already in place when the
            // first interval is produced.
            _scheduleManager = new ServiceScheduleManager(rateSchedule, true, serviceItem.TimeLimit, Enumerable.Empty<IOrderServiceItemIntervalData>());

            if (startServiceRequest.TariffModificationId != null)
            {
                var mod = await _dbContext.TariffModifications.FindAsync(startServiceRequest.TariffModificationId.Value);
                _scheduleManager.AddModification(new CustomTariffModification(mod.Id, mod.Title, mod.Price, mod.TariffId));
            }

            _scheduleManager.ObserveSchedule();

            // Only the first new interval is stored, and it is used without a null check, so the
            // manager has to yield at least one.
            var interval = _scheduleManager.GetNewIntervals().FirstOrDefault();

            // The interval is attached through the navigation collection, so one SaveChangesAsync
            // inserts both rows and fills in the interval's OrderServiceItemId.
            serviceItem.Intervals = new List<OrderServiceItemInterval>() { new OrderServiceItemInterval
            {
                CompletedAt = interval.EndedAt,
                ElapsedTime = interval.ElapsedTime,
                Cost = interval.Cost,
                Price = interval.Price,
                StartedAt = interval.StartedAt,
                TariffId = interval.TariffId,
                TariffModificationId = interval.TariffModification?.Id,
                ModificationPrice = interval.TariffModification != null ? interval.TariffModification.Price : 0
            }};

            _dbContext.OrderServiceItems.Add(serviceItem);

            await _dbContext.SaveChangesAsync();

            if (serviceItem.TimeLimit.HasValue)
                await _orderServiceJobScheduler.RegisterServiceTimeLimitJob(serviceItem.OrderId, _scheduleManager.ExpectedClosedAt.Value);

            if (order?.TableModel?.ChannelId > 0)
                await _relayService.TurnOnAsync(order.TableModel.ChannelId);

            // Read back after the save to return generated ids and the service title;
            // ServicePercentage is taken from the order already in memory.
            var output = await _dbContext.OrderServiceItems.Select(x => new GetOrderServiceDto
            {
                Id = x.Id,
                IsStarted = x.IsStarted,
                ServiceId = x.ServiceId,
                ServiceTitle = x.Service.Title,
                TimeLimit = x.TimeLimit,
                UseServicePercengate = x.UseServicePercentage,
                MinimumDuration = x.MinimumDuration,
                ServicePercentage = order.ServicePercentage,
                Intervals = x.Intervals.Where(interval => !interval.IsCanceled).Select(interval => new GetOrderServiceItemIntervalDto
                {
                    Id = interval.Id,
                    Price = interval.Price,
                    StartedAt = interval.StartedAt,
                    CompletedAt = interval.CompletedAt,
                    TariffId = interval.TariffId,
                    TariffTitle = interval.Tariff.Title,
                    Mofication = interval.TariffModificationId.HasValue ? new GetOrderServiceItemIntervalMofication
                    {
                        Id = interval.TariffModificationId.Value,
                        Price = interval.ModificationPrice,
                        Title = interval.TariffModification.Title,
                        TariffId = interval.TariffModification.TariffId,
                    } : null
                }),
            }).FirstOrDefaultAsync(t => t.Id == serviceItem.Id);

            return Result<GetOrderServiceDto>.CreateSuccess(output);
        }

        /// <summary>
        /// True when the order has any service item without a time limit, or whose stored elapsed
        /// time has reached its limit. Example: with a 60-minute limit and 45 minutes elapsed the
        /// item does not qualify. An order with no service item gives false.
        /// </summary>
        public async Task<bool> CanPrecheque(int orderId)
        {
            var serviceItems = await _dbContext.OrderServiceItems.AnyAsync(t => t.OrderId == orderId && (!t.TimeLimit.HasValue || t.ElapsedTime >= t.TimeLimit));
            return serviceItems;
        }

        /// <summary>
        /// Stops billing now and marks the item cancelled. Only cancellation is checked, so an
        /// already stopped item is processed too. Elapsed time and cost are still recorded on the
        /// item, while the order's service cost is set to 0.
        /// </summary>
        public async Task<Result<StopServiceResult>> CancelService(int orderId, int? workerId)
        {
            var orderServiceItem = await _dbContext.OrderServiceItems.Include(t => t.Intervals).ThenInclude(f => f.TariffModification).FirstOrDefaultAsync(f => f.OrderId == orderId);
            if (orderServiceItem == null)
                return Result<StopServiceResult>.CreateFail(Constants.EntityNotFound);
            if (orderServiceItem.IsCanceled)
                return Result<StopServiceResult>.CreateFail(Constants.ServiceCanceled);

            if (await _dbContext.IsOrderBlockedByQuavono(orderServiceItem.OrderId))
                return Result<StopServiceResult>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);

            var order = await _dbContext.Orders
                .Include(o => o.TableModel)
                .FirstOrDefaultAsync(o => o.Id == orderId);

            var rateSchedule = await _dbContext.GetRateSchedule(orderServiceItem.ServiceId);
            var intervalsData = FromInterval(orderServiceItem.Intervals, rateSchedule.TimingStep);

            _scheduleManager = new ServiceScheduleManager(rateSchedule, orderServiceItem.IsStarted, orderServiceItem.TimeLimit, intervalsData);
            // Uses the current time, where StopService takes the stop time from its caller.
            _scheduleManager.StopWithObserve(DateTime.Now);

            orderServiceItem.IsStarted = false;
            orderServiceItem.IsCanceled = true;
            orderServiceItem.WorkerStoppedId = workerId;
            orderServiceItem.WorkerCanceledId = workerId;
            orderServiceItem.CanceledAt = DateTime.Now;
            orderServiceItem.ElapsedTime = _scheduleManager.ElapsedTimeSpan;
            orderServiceItem.Cost = _scheduleManager.Cost;

            order.ServiceItemCost = 0;

            foreach (var interval in _scheduleManager.Intervals)
            {
                if (interval.Id == 0)
                {
                    var orderServiceItemInterval = new OrderServiceItemInterval
                    {
                        CompletedAt = interval.EndedAt,
                        ElapsedTime = interval.ElapsedTime,
                        Cost = interval.Cost,
                        OrderServiceItemId = orderServiceItem.Id,
                        Price = interval.Price,
                        StartedAt = interval.StartedAt,
                        TariffId = interval.TariffId,
                        TariffModificationId = interval.TariffModification?.Id,
                        ModificationPrice = interval.TariffModification != null ? interval.TariffModification.Price : 0
                    };
                    _dbContext.OrderServiceItemIntervals.Add(orderServiceItemInterval);
                }
                else
                {
                    var orderServiceItemInterval = await _dbContext.OrderServiceItemIntervals.FindAsync(interval.Id);
                    orderServiceItemInterval.CompletedAt = interval.EndedAt;
                    orderServiceItemInterval.ElapsedTime = interval.ElapsedTime;
                    orderServiceItemInterval.Cost = interval.Cost;
                }
            }

            // As in StopService, the job and relay are changed only after this save has completed.
            await _dbContext.SaveChangesAsync();
            if (orderServiceItem.TimeLimit.HasValue)
                await _orderServiceJobScheduler.UnRegisterTimeLimitJob(orderId);

            if (order?.TableModel?.ChannelId > 0)
                await _relayService.TurnOffAsync(order.TableModel.ChannelId);

            return Result<StopServiceResult>.CreateSuccess(new StopServiceResult
            {
                OrderId = order.Id,
                TableId = order.TableModelId ?? 0,
            });
        }

        /// <summary>
        /// Undoes a cancellation by clearing the cancel fields and putting the item's recorded cost
        /// back on the order. IsStarted is not touched, so the item stays stopped and no job or
        /// relay call is made.
        /// </summary>
        public async Task<Result<StopServiceResult>> RestoreService(int orderId, int workerId)
        {
            var orderServiceItem = await _dbContext.OrderServiceItems
                .Include(t => t.Intervals)
                .ThenInclude(t => t.TariffModification)
                .FirstOrDefaultAsync(f => f.OrderId == orderId);

            if (orderServiceItem == null)
                return Result<StopServiceResult>.CreateFail(Constants.EntityNotFound);

            if (await _dbContext.IsOrderBlockedByQuavono(orderId))
                return Result<StopServiceResult>.CreateFail(Constants.UnableChangeOrder_OrderIsBlocked);

            _logger.LogInformation($"Восстановление услуги {orderId} сотрудником {workerId} Дата отмены {orderServiceItem.CanceledAt} Отменен был {orderServiceItem.WorkerCanceledId}");

            orderServiceItem.CanceledAt = null;
            orderServiceItem.WorkerCanceledId = null;
            orderServiceItem.IsCanceled = false;

            var order = await _dbContext.Orders.FindAsync(orderId);

            // Relies on CancelService having kept Cost on the item while zeroing the order's copy.
            order.ServiceItemCost = orderServiceItem.Cost;

            await _dbContext.SaveChangesAsync();

            return Result<StopServiceResult>.CreateSuccess(new StopServiceResult
            {
                OrderId = order.Id,
                TableId = order.TableModelId ?? 0,
            });
        }

        /// <summary>
        /// Rewrites the non-prepay payments of a closed order for a worker with the
        /// Order.CanChangeClosedOrderPayment permission. It refuses orders that are open,
        /// cancelled, sent to tax, in an approving or approved external payment, or in debt. It
        /// also refuses orders whose shift is missing or closed.
        /// </summary>
        public async Task<Result> ChangeOrderPayment(int orderId, int workerId, ChangeOrderPaymentDto changeOrderPaymentDto)
        {
            var worker = await _dbContext.Workers
                .Include(t => t.Permissions)
                .FirstOrDefaultAsync(t => t.Id == workerId);
            if (worker is null || worker.IsDeleted || !worker.HasPermission("Order.CanChangeClosedOrderPayment"))
                return Result<StopServiceResult>.CreateFail(Constants.NoAccess);

            var order = await _dbContext.Orders
                .Include(t => t.OrderPayments)
                .Include(t => t.OrderDebt)
                .FirstOrDefaultAsync(t => t.Id == orderId);
            if (order == null)
                return Result.CreateFail(Constants.EntityNotFound);
            if (!order.IsClosed())
                return Result.CreateFail(Constants.UnableUpdateOrder_ItIsOpened);
            if (order.IsCanceled)
                return Result.CreateFail(Constants.UnableUpdateOrder_ItIsCanceled);
            if (order.SendedToTax || order.ExternalPaymentStatus == ExternalPaymentStatus.Approved || order.ExternalPaymentStatus == ExternalPaymentStatus.Approving)
                return Result.CreateFail(Constants.CurrentOrderIsFiskalAndCannotBeUpdated);
            if (order.OrderDebt != null)
                return Result.CreateFail(Constants.UnableChangeOrderPayment_OrderHasDebt);

            var orderShift = await _dbContext.WorkerShifts.FirstOrDefaultAsync(t => t.Id == order.WorkerShiftId);
            if (orderShift is null || orderShift.IsClosed)
                return Result.CreateFail(Constants.ShiftClosed);

            // Keyed by payment id. Prepay payments are left out, so they are never updated or
            // removed here, but they still count in the total check below.
            var existingPayments = order.OrderPayments
                .Where(p => !p.IsPrepay)
                .ToDictionary(p => p.Id);

            var touchedPaymentIds = new HashSet<int>();

            foreach (var incoming in changeOrderPaymentDto.Payments)
            {
                // A new payment row with amount 0 is ignored.
                if (incoming.PaymentAmount == decimal.Zero && incoming.Id == 0)
                    continue;

                // An id matching an existing non-prepay payment updates only its amount. Any other
                // id, including one not on this order, is added as a new payment with the
                // request's method and amount.
                if (incoming.Id != 0 && existingPayments.TryGetValue(incoming.Id, out var existing))
                {
                    existing.PaymentAmount = incoming.PaymentAmount;
                    touchedPaymentIds.Add(existing.Id);
                }
                else
                {
                    order.OrderPayments.Add(new OrderPayment
                    {
                        PaymentMethodId = incoming.PaymentMethodId,
                        PaymentAmount = incoming.PaymentAmount,
                    });
                }
            }

            // Existing non-prepay payments missing from the request are removed; new payments
            // still have Id 0 and are kept out by p.Id > 0.
            var deletedPayments = order.OrderPayments
                .Where(p => !p.IsPrepay && !touchedPaymentIds.Contains(p.Id) && p.Id > 0)
                .ToList();

            foreach (var deleted in deletedPayments)
                order.OrderPayments.Remove(deleted);

            if (order.Change != changeOrderPaymentDto.Change)
                order.Change = changeOrderPaymentDto.Change;

            // The total must equal all payments, prepay included, minus change. Example: a total
            // of 900 with payments of 500 and 500 and change 100 passes, since 1000 - 100 = 900.
            var incomingTotalPayment = order.OrderPayments.Sum(p => p.PaymentAmount);
            if (order.Total != incomingTotalPayment - order.Change)
                return Result<StopServiceResult>.CreateFail(Constants.UnableChangeOrderPayment_OrderTotalNotEqualsToPayments);

            // After merging, each payment method may appear at most once among non-prepay
            // payments. Every failing check returns before SaveChangesAsync, so this call saves
            // nothing in that case.
            var hasDuplicatePaymentMethods = order.OrderPayments
                .Where(p => !p.IsPrepay)
                .GroupBy(p => p.PaymentMethodId)
                .Any(g => g.Count() > 1);
            if (hasDuplicatePaymentMethods)
            {
                _logger.LogError("Дубликаты методов оплаты");
                return Result.CreateFail(Constants.SomethingWentWrong);
            }

            await _dbContext.SaveChangesAsync();

            _logger.LogInformation("Заказ {OrderId} был изменен тип оплаты", order.Id);

            return Result.Success;
        }
    }
}
