using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Telvidor.Application.SQLQueries;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IShiftQueryService _shiftService;

        public ReportService(TelviDorDbContext dbContext, IShiftQueryService shiftService)
        {
            _dbContext = dbContext;
            _shiftService = shiftService;
        }


#if false // another version of this report (report views of another program); rebuilt below on this program's orders
        public async Task<OrderPagination> GenerateOrderReport
          (ReportOrderQuery reportPaymentQuery, int requestedWorkerId)
        {
            var shift = (TimeSpan)await _shiftService.GetWorkerShift(
                requestedWorkerId,
                reportPaymentQuery.WorkerId,
                reportPaymentQuery.From!.Value,
                reportPaymentQuery.To!.Value);
            var paymentDataEntities = await _dbContext.ReportOrders.AsNoTracking()
                .Filter(reportPaymentQuery).ToListAsync();

            var paymentDataDtoV2s = paymentDataEntities.AsQueryable().Select(t => new ReportOrderV2
            {
                OrderId = t.OrderId,
                OrderNumber = t.OrderNumber,
                Total = t.Total,
                PaymentProvider = t.PaymentProvider,
                CreatedAt = t.CreatedAt.Add(shift).DateTime,
                ClosedAt = t.ClosedAt.Add(shift).DateTime,
                OrderStatus = t.OrderStatus,
                Payments = t.Payments.Select(y => new ReportOrderDetail
                {
                    PaymentBalanceAmoundRounded = y.PaymentBalanceAmoundRounded,
                    PaymentCreatedAt = y.PaymentCreatedAt.Add(shift).DateTime,
                    PaymentType = y.PaymentType
                }).ToList(),
                ExternalOrderType = t.ExternalOrderType,
                WorkerCashOperations = t.WorkerCashOperations,
                OrderType = t.OrderType
            });

            var fil = FilterOrderTypes(paymentDataDtoV2s, reportPaymentQuery.OrderType);

            // Paging runs in memory over the mapped list, so every matching order is loaded first;
            // with CurrentPage 2 and PageSize 20, rows 21 to 40 are returned.
            var list = fil.Skip((reportPaymentQuery.CurrentPage - 1) * reportPaymentQuery.PageSize)
                    .Take(reportPaymentQuery.PageSize).ToList();

            decimal total = 0;
            decimal totalActual = 0;
            decimal totalDelivery = 0;
            decimal totalDeliveryActual = 0;
            decimal totalSale = 0;
            var all = fil.ToList();
            if (all.Count > 0)
            {
                // Only closed or delivered orders count toward the money totals, while the
                // discount total below covers every filtered order whatever its status.
                total = all.Where(t => t.ClosedOrDelivered).Sum(t => t.Total);
                totalActual = all.Where(t => t.ClosedOrDelivered).Sum(t => t.ActualTotal);
                totalDelivery = all.Where(t => t.ClosedOrDelivered).Sum(t => t.TotalDelivery);
                totalDeliveryActual = all.Where(t => t.ClosedOrDelivered).Sum(t => t.ActualTotalDelivery);
                totalSale = all.Sum(t => t.DiscountTotal);
            }

            return new OrderPagination
            {
                ItemsCount = all.Count,
                Items = list,
                Total = total,
                TotalActual = totalActual,
                TotalDelivery = totalDelivery,
                TotalDeliveryActual = totalDeliveryActual,
                TotalSale = totalSale
            };
        }
#endif
        public async Task<OrderPagination> GenerateOrderReport(ReportOrderQuery reportPaymentQuery, int requestedWorkerId)
        {
            var q = reportPaymentQuery;
            int.TryParse(q.ShiftId, out var shiftId);
            var orderType = (OrderType)q.OrderType;
            var query = _dbContext.Orders.AsNoTracking()
                .WhereIf(q.OnlyCurrentShift, t => t.WorkerShift.Closed == DateTime.MinValue)
                .WhereIf(!q.OnlyCurrentShift && shiftId > 0, t => t.WorkerShiftId == shiftId)
                .WhereIf(!q.OnlyCurrentShift && shiftId <= 0, t => t.Created >= q.From && t.Created <= q.To)
                .WhereIf(q.OrderType >= 0, t => t.OrderType == orderType)
                .WhereIf(q.WorkerCreatedId > 0, t => t.WorkerCreateId == q.WorkerCreatedId)
                .WhereIf(q.WorkerClosedId > 0, t => t.WorkerCloseId == q.WorkerClosedId)
                .WhereIf(q.PaymentMethodId > 0, t => t.OrderPayments.Any(p => p.PaymentMethodId == q.PaymentMethodId))
                .WhereIf(q.TableId > 0, t => t.TableModelId == q.TableId)
                .WhereIf(q.HallId > 0, t => t.TableModel.HallId == q.HallId)
                .WhereIf(q.ProductGroupId > 0, t => t.ProductGroupId == q.ProductGroupId)
                .WhereIf(!string.IsNullOrWhiteSpace(q.OrderNumber), t => t.OrderNumber.Contains(q.OrderNumber))
                .WhereIf(q.OnlyFiskal, t => t.SendedToTax)
                .WhereIf(q.HasDiscount, t => t.TotalDiscount > 0)
                .WhereIf(q.HasBonus, t => t.LoyaltyDiscount > 0)
                .WhereIf(q.ExternalOrderType != default, t => t.ExternalOrder == q.ExternalOrderType)
                .WhereIf(!string.IsNullOrWhiteSpace(q.ExternalName), t => t.ExternalName == q.ExternalName);

            var ordersQuery = query.OrderByDescending(t => t.Created).Select(t => new ReportOrderV2
            {
                OrderId = t.Id,
                Total = t.Total,
                LoyaltyDiscount = t.LoyaltyDiscount,
                OrderNumber = t.OrderNumber,
                WorkerCreatedId = t.WorkerCreateId,
                WorkerClosedId = t.WorkerCloseId,
                WaiterId = t.WaiterId,
                WaiterName = t.Waiter.Name,
                TableId = t.TableModelId,
                TableTitle = t.TableModel.Title,
                HallId = t.TableModel.HallId,
                WorkerShiftId = t.WorkerShiftId,
                GuestCount = t.GuestCount,
                OrderType = t.OrderType,
                CreatedAt = t.Created,
                ClosedAt = t.Closed,
                IsCanceled = t.IsCanceled,
                IsDebt = t.OrderDebt != null,
                IsDebtPayed = t.OrderDebt != null && t.OrderDebt.FullyPaid,
                IsFiskal = t.SendedToTax,
                IsClosed = t.Closed != DateTime.MinValue,
                HasDiscount = t.TotalDiscount > 0,
                HasBonus = t.LoyaltyDiscount > 0,
                ProductGroupId = t.ProductGroupId,
                TotalDiscount = t.TotalDiscount,
                ExternalOrderType = t.ExternalOrder,
                ExternalName = t.ExternalName,
                CustomerName = t.Customer.FIO,
                CustomerPhoneNumber = t.Customer.PhoneNumber,
                Payments = t.OrderPayments.Select(p => new ReportOrderPaymentType(p.PaymentAmount, p.PaymentMethodId, p.PaymentMethod.Title)).ToList()
            });

            var pageQuery = q.IgnorePagination || q.SkipPagination
                ? ordersQuery
                : ordersQuery.Skip((q.CurrentPage - 1) * q.PageSize).Take(q.PageSize);
            var items = await pageQuery.ToListAsync();

            var workerIds = items.SelectMany(t => new[] { t.WorkerCreatedId, t.WorkerClosedId })
                .Where(t => t.HasValue).Select(t => t.Value).Distinct().ToList();
            var workers = await _dbContext.Workers.Where(t => workerIds.Contains(t.Id)).ToDictionaryAsync(t => t.Id, t => t.Name);
            foreach (var item in items)
            {
                item.WorkerCreatedName = item.WorkerCreatedId.HasValue ? workers.GetValueOrDefault(item.WorkerCreatedId.Value) : null;
                item.WorkerClosedName = item.WorkerClosedId.HasValue ? workers.GetValueOrDefault(item.WorkerClosedId.Value) : null;
            }

            var payed = query.Where(t => !t.IsCanceled);
            return new OrderPagination
            {
                Items = items,
                ItemsCount = await query.CountAsync(),
                OrdersCount = await payed.CountAsync(),
                CanceledCount = await query.CountAsync(t => t.IsCanceled),
                DebtCount = await query.CountAsync(t => t.OrderDebt != null),
                FiscalCount = await query.CountAsync(t => t.SendedToTax),
                Total = await payed.SumAsync(t => t.Total),
                DiscountAmount = await payed.SumAsync(t => t.TotalDiscount),
                TotalLoyaltyDiscountAmount = await payed.SumAsync(t => t.LoyaltyDiscount)
            };
        }
#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.PaymentMethodReport.cs
        public async Task<IEnumerable<ReportByPaymentMethod>> GenerateByPaymentMethod
            (ReportPaymentTypeQuery reportPaymentTypeQuery)
        {
            var paymentEntities = FilterPaymentType(_dbContext.ReportsPayment,
                reportPaymentTypeQuery);

            // Every payment type is seeded with a zero amount, so types with no payments in the
            // range still appear in the result with 0.
            var paymentTypes = await FilterPaymentType(_dbContext.PaymentTypes, reportPaymentTypeQuery)
                .Select(x => new ReportByPaymentMethod { Amount = x.CurrencyRate * 0, Title = x.Title })
                .ToListAsync();

            if (paymentTypes == null)
                throw new Exception("No payment type");

            var payments = await paymentEntities.Select(payment => new ReportByPaymentMethod
            {
                Amount = payment.Amount - payment.Change,
                Title = payment.PaymentType.Title
            }).ToListAsync();

            // Debt repayments in the range are added under their payment type, so this total is
            // payments plus debts per type.
            var debts = await _dbContext.Debts.Where
                (t => t.CreatedAt >= reportPaymentTypeQuery.From && t.CreatedAt <= reportPaymentTypeQuery.To)
                .Select(payment => new ReportByPaymentMethod
                {
                    Amount = payment.Amount,
                    Title = payment.PaymentType.Title
                }).ToListAsync();

            paymentTypes.AddRange(payments);
            paymentTypes.AddRange(debts);

            // Rows are merged by title, not by id, so two payment types that share a title are
            // summed together.
            return paymentTypes.GroupBy(t => t.Title).Select(t => new ReportByPaymentMethod
            {
                Amount = t.Sum(t => t.Amount),
                Title = t.Key
            });
        }
#endif
#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.PaymentsReport.cs
        public async Task<PaymentsPagination> GenerateReportByPayments
            (ReportByPaymentsQuery reportByPaymentsQuery)
        {
            var paymentsQuery = _dbContext.ReportsPaymentList
                .Where(t => t.CreatedAt >= reportByPaymentsQuery.From && t.CreatedAt <= reportByPaymentsQuery.To);

            if (reportByPaymentsQuery.WorkerId.HasValue)
                paymentsQuery = paymentsQuery.Where(t => t.WorkerId == reportByPaymentsQuery.WorkerId);

            if (reportByPaymentsQuery.PaymentTypeId > 0)
                paymentsQuery = paymentsQuery.Where(t => t.PaymentType.Id == reportByPaymentsQuery.PaymentTypeId);

            var list = await paymentsQuery.Skip((reportByPaymentsQuery.CurrentPage - 1) * reportByPaymentsQuery.PageSize)
                        .Take(reportByPaymentsQuery.PageSize)
                        .AsNoTracking().ToListAsync();

            return new PaymentsPagination
            {
                ItemsCount = paymentsQuery.Count(),
                Items = list,
                Total = paymentsQuery.Sum(t => t.Amount - t.Change)
            };
        }
#endif


#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.OrdersPerDay.cs
        /// <summary>
        /// Each day comes from the payment aggregation; a day with debts or personal orders but no
        /// payments is left out of the result.
        /// </summary>
        public async Task<PaginationObjectWithTotal<ReportOrderPerDay>> GenerateOrderPerDays(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            var shiftPayload = await _shiftService.GetGlobalShiftConfiguration();
            var shift = (TimeSpan)shiftPayload;
            var paymentEntities = await this.GetPaymentsGrouped(from, to, shift);
            var debtEntities = await this.GetDebtsGrouped(from, to, shift);
            var personalEntities = await this.GetPersonalOrdersGrouped(from, to, shift);

            var result = new List<ReportOrderPerDay>();

            foreach (ReportPaymentAggregation reportPayment in paymentEntities)
            {
                DateTime date = reportPayment.Date;

                // Days are matched by exact DateTime equality, so all three aggregations must
                // produce dates on the same shifted day boundary.
                ReportDebtAggregation debtPayment = debtEntities.Find(t => t.Date == date);
                ReportPersonalOrderAggregation personalPayment = personalEntities.Find(t => t.Date == date);

                ReportOrderPerDay reportOrderPerDay = new ReportOrderPerDay
                {
                    Date = date,
                    Row0Payments = reportPayment.Row0Payments,
                    Row1Payments = reportPayment.Row1Payments,
                    Row2Payments = reportPayment.Row2Payments,
                    Row3Payments = reportPayment.Row3Payments,
                    Row4Payments = reportPayment.Row4Payments,
                    Row5Payments = reportPayment.Row5Payments,
                    OrderCount = reportPayment.OrderCount,
                    UniqueOrderCount = reportPayment.UniqueCount,
                    DebtPayments = debtPayment?.Amount ?? 0M,
                    PersonalOrders = personalPayment?.TotalAmount ?? 0M
                };

                result.Add(reportOrderPerDay);
            }

            var totalCount = result.Count;

            return new PaginationObjectWithTotal<ReportOrderPerDay>
            {
                Items = result.OrderByDescending(t => t.Date),
                ItemsCount = totalCount,
                ExtraData = shiftPayload
            };
        }
#endif

        async Task<List<ReportPaymentAggregation>> GetPaymentsGrouped(DateTime from, DateTime to, TimeSpan shift)
        {
            var shiftSeconds = (int)shift.TotalSeconds;
            // The shift is inlined into the SQL text as an interval literal rather than bound as a
            // parameter; it is built only from an int second count. A 3-hour shift gives "interval
            // '10800 seconds'". The cast truncates any fractional seconds.
            var shiftSql = $"interval '{shiftSeconds} seconds'";
            return await _dbContext.Set<ReportPaymentAggregation>().FromSqlRaw(
                ReportPerDayQuery.GetPaymentsGrouped(shiftSql),
                new NpgsqlParameter("from", from),
                new NpgsqlParameter("to", to)
                ).ToListAsync();
        }
        async Task<List<ReportDebtAggregation>> GetDebtsGrouped(DateTime from, DateTime to, TimeSpan shift)
        {
            var shiftSeconds = (int)shift.TotalSeconds;
            var shiftSql = $"interval '{shiftSeconds} seconds'";
            return await _dbContext.Set<ReportDebtAggregation>().FromSqlRaw(
                ReportPerDayQuery.GetDebtsGrouped(shiftSql),
                new NpgsqlParameter("from", from),
                new NpgsqlParameter("to", to)
                ).ToListAsync();
        }
        async Task<List<ReportPersonalOrderAggregation>> GetPersonalOrdersGrouped(DateTime from, DateTime to, TimeSpan shift)
        {
            var shiftSeconds = (int)shift.TotalSeconds;
            var shiftSql = $"interval '{shiftSeconds} seconds'";
            return await _dbContext.Set<ReportPersonalOrderAggregation>().FromSqlRaw(
                ReportPerDayQuery.GetPersonalOrdersGrouped(shiftSql),
                new NpgsqlParameter("from", from),
                new NpgsqlParameter("to", to)
                ).ToListAsync();
        }


        IQueryable<PaymentDataDtoV2> FilterOrderTypes(IQueryable<PaymentDataDtoV2> paymentDataDtoV2s, int orderType)
        {
            // Value 8 selects phone orders and 16 selects both kiosk order types; -1 means no
            // filter, and any other value is compared to the order type as it stands.
            if (orderType == 8)
            {
                return paymentDataDtoV2s.Where(x => x.IsCallCenter);
            }
            else if (orderType == 16)
            {
                var kioskTakeAway = (int)OrderType.KioskTakeAway;
                var kioskHall = (int)OrderType.KioskHall;

                return paymentDataDtoV2s.Where(t => t.OrderType == kioskTakeAway || t.OrderType == kioskHall);
            }
            else if (orderType != -1)
            {
                return paymentDataDtoV2s.Where(t => t.OrderType == orderType);
            }
            else
            {
                return paymentDataDtoV2s;
            }

        }
        IQueryable<ReportOrderV2> FilterOrderTypes(IQueryable<ReportOrderV2> paymentDataDtoV2s, int orderType)
        {
            if (orderType == 8)
            {
                return paymentDataDtoV2s.Where(x => x.ExternalOrderType == ExternalOrderType.Phone);
            }
            else if (orderType == 16)
            {
                var kioskTakeAway = OrderType.KioskTakeAway;
                var kioskHall = OrderType.KioskHall;

                return paymentDataDtoV2s.Where(t => t.OrderType == kioskTakeAway || t.OrderType == kioskHall);
            }
            else if (orderType != -1)
            {
                var ot = (OrderType)orderType;
                return paymentDataDtoV2s.Where(t => t.OrderType == ot);
            }
            else
            {
                return paymentDataDtoV2s;
            }

        }

        #region V2
        public async Task<PaginationServiceObject<ReportServiceItemDto>> GenerateReportByServiceItem(ReportServiceItemQuery reportServiceQuery)
        {
            var query = this._dbContext.OrderServiceItems
                .Where(t => t.CreatedAt >= reportServiceQuery.From
                            && t.CreatedAt <= reportServiceQuery.To)
                            .Where(t => t.ServiceId == reportServiceQuery.ServiceId);

            var result = query.Select(t => new ReportServiceItemDto
            {
                Cost = t.Cost,
                ElapsedTime = t.ElapsedTime,
                OrderServiceItemId = t.Id,
                ServiceId = t.ServiceId,
                ServiceTitle = t.Service.Title,
                StartedAt = t.CreatedAt,
                StoppedAt = t.Intervals.Any() ? t.Intervals.OrderByDescending(f => f.StartedAt).FirstOrDefault().CompletedAt : null,
                TimeLimit = t.TimeLimit,
                WorkerStartedId = t.WorkerStartedId,
                WorkerStartedName = t.WorkerStarted.Name,
                WorkerStoppedId = t.WorkerStoppedId,
                WorkerStoppedName = t.WorkerStoppedId.HasValue ? t.WorkerStopped.Name : null,
                IsCanceled = t.IsCanceled || t.Order.IsCanceled,
                HallTitle = t.Order.TableModel.Hall.Title,
                TableTitle = t.Order.TableModel.Title
            });

            var items = await result.OrderByDescending(x => x.StartedAt)
                            .Skip((reportServiceQuery.CurrentPage - 1) * reportServiceQuery.PageSize)
                            .Take(reportServiceQuery.PageSize)
                            .AsNoTracking()
                            .ToListAsync()
                            ;

            return new PaginationServiceObject<ReportServiceItemDto>
            {
                ItemsCount = await result.CountAsync(),
                Items = items,
                Total = await result.Where(t => !t.IsCanceled).SumAsync(t => t.Cost),
            };
        }

        public async Task<ReportServiceItemDetailDto> GetServiceItemDetailed(int id)
        {
            var item = await this._dbContext.OrderServiceItems
                .Where(t => t.Id == id)
                .Select(t => new ReportServiceItemDetailDto
                {
                    Cost = t.Cost,
                    ElapsedTime = t.ElapsedTime,
                    OrderServiceItemId = t.Id,
                    ServiceId = t.ServiceId,
                    ServiceTitle = t.Service.Title,
                    StartedAt = t.CreatedAt,
                    StoppedAt = t.Intervals.Any() ? t.Intervals.OrderByDescending(f => f.StartedAt).FirstOrDefault().CompletedAt : null,
                    TimeLimit = t.TimeLimit,
                    WorkerStartedId = t.WorkerStartedId,
                    WorkerStartedName = t.WorkerStarted.Name,
                    WorkerStoppedId = t.WorkerStoppedId,
                    WorkerStoppedName = t.WorkerStoppedId.HasValue ? t.WorkerStopped.Name : null,
                    IsCanceled = t.IsCanceled,
                    CanceledAt = t.CanceledAt,
                    WorkerCanceledName = t.WorkerCanceledId.HasValue ? t.WorkerCanceled.Name : null,
                    Intervals = t.Intervals.Select(i => new ReportServiceItemIntervalDto
                    {
                        Id = i.Id,
                        CompletedAt = i.CompletedAt,
                        Cost = i.Cost,
                        ElapsedTime = i.ElapsedTime,
                        ModificationPrice = i.ModificationPrice,
                        ModificationTitle = i.TariffModification == null ? null : i.TariffModification.Title,
                        Price = i.Price,
                        StartedAt = i.StartedAt,
                        TariffId = i.TariffId,
                        TariffTitle = i.Tariff.Title
                    })
                })
                .FirstOrDefaultAsync();

            return item;
        }

        public async Task<ServiceItemGroupedPagination> GetGroupedServiceItem(ReportServiceItemGroupedQuery reportServiceQuery)
        {
            var query = this._dbContext.OrderServiceItems.Where(t => t.CreatedAt >= reportServiceQuery.From
                            && t.CreatedAt <= reportServiceQuery.To);

            // The loop below runs two queries per service found in the range, one for its items
            // and one for the service record.
            var groups = await query.GroupBy(t => t.ServiceId).Select(t => t.Key).ToListAsync();

            var result = new List<ReportServiceItemGroupedDto>();

            foreach (var serviceId in groups)
            {
                var data = await query
                    .Where(t => t.ServiceId == serviceId)
                    .Where(t => t.Order.IsCanceled == false)
                    .Where(t => t.IsCanceled == false)
                    .Where(f => f.ElapsedTime > TimeSpan.Zero)
                    .ToListAsync();

                var totalMinutes = data.Sum(f => f.ElapsedTime.TotalMinutes);
                // DefaultIfEmpty with a blank item makes the average of an empty set come out as
                // zero elapsed time instead of throwing.
                var average = data.DefaultIfEmpty(new OrderServiceItem())
                    .Average(f => f.ElapsedTime.TotalMinutes);

                var service = await this._dbContext.Services.FindAsync(serviceId);

                result.Add(new ReportServiceItemGroupedDto
                {
                    ServiceTitle = service.Title,
                    ServiceId = serviceId,
                    AverageElapsedTime = TimeSpan.FromMinutes(average),
                    Cost = data.Sum(t => t.Cost),
                    TotalElapsedTime = TimeSpan.FromMinutes(totalMinutes),
                    Count = data.Count
                });
            }
            return new ServiceItemGroupedPagination
            {
                Items = result,
                Total = result.Sum(t => t.Cost),
            };
        }
        #endregion

        #region PreOrder Report
#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.PreOrderOverall.cs
        public async Task<PreOrderOverallDto> GeneratePreOrderOverall(ReportPreOrderQuery reportPreOrderQuery)
        {
            // order payments
            var orderSql = $"SELECT o.id as \"OrderId\",  o.number as \"OrderNumber\", o.total as \"Total\", o.order_status as \"OrderStatus\" from order_info o where o.created_at >= :from and o.created_at <= :to and o.order_status in (0, 1, 5, 6) ";
            List<OrderReportDto2> orders = await _dbContext.Set<OrderReportDto2>().FromSqlRaw(
                    orderSql,
                    new NpgsqlParameter("from", reportPreOrderQuery.From),
                    new NpgsqlParameter("to", reportPreOrderQuery.To)
                    ).ToListAsync();

            // debt payments
            var debts = await _dbContext.Debts.Where
                (t => t.CreatedAt >= reportPreOrderQuery.From && t.CreatedAt <= reportPreOrderQuery.To)
                .ToListAsync();

            decimal totalAmount = orders.Sum(t => t.Total) + debts.Sum(t => t.Amount);

            // self prices of items
            string sqlSelfPrices = $@"select SUM(c.required_quantity * c.self_price) as ""SelfPrice""
                        from(select b.id as order_id, CASE WHEN a.count > a.approved_count
                        THEN a.count ELSE a.approved_count END as required_quantity, (m.self_price / m.quantity) as self_price
                        from order_item a
                        join order_info b on b.id = a.order_id
                        JOIN order_item_modification g ON g.order_item_id = a.id
                        join order_modification m on m.id = g.modification_id
                        WHERE b.created_at >= :from and b.created_at <= :to
                        and b.order_status in (0, 1, 5, 6)
                        and g.is_deleted = false
                        and a.deleted_at is null
                        and a.approved_count > 0
                        union all
                        select x.order_info_id as order_id, CASE WHEN x.count > x.cooked_count 
                        THEN x.count ELSE x.cooked_count END as required_quantity, (z.self_price / z.quantity) as self_price
                        from order_item x
                        left join order_info y on y.id = x.order_info_id
                        left join product_component z on x.product_component_id = z.id
                        WHERE y.created_at >= :from and y.created_at <= :to
                        and y.order_status in (0, 1, 5, 6)
                        and x.deleted_at is null
                        and x.cooked_count > 0) c ";
            SelfPricesDto? selfPricesDto = await _dbContext.Set<SelfPricesDto>().FromSqlRaw(
                    sqlSelfPrices,
                    new NpgsqlParameter("from", reportPreOrderQuery.From),
                    new NpgsqlParameter("to", reportPreOrderQuery.To)
                    ).FirstOrDefaultAsync();
            // When the query returns no row, the cost is treated as 0 and planned profit equals
            // the amount.
            decimal selfPriceTotal = selfPricesDto != null ? selfPricesDto.SelfPrice : 0;

            // Planned profit is revenue less cost; with 1000 in revenue and 400 in cost it is 600.
            return new PreOrderOverallDto { Amount = totalAmount, PlannedProfit = totalAmount - selfPriceTotal };
        }
#endif

#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.PreOrderPerTime.cs
        public async Task<IEnumerable<ReportPreOrderPerTimeInterval>> GeneratePreorderOverallPerTime
        (ReportPreOrderPerTimeQuery reportPreOrderPerTimeQuery)
        {
            var result = new List<ReportPreOrderPerTimeInterval>();

            var pointer = reportPreOrderPerTimeQuery.From;
            // The range is walked in steps of Interval hours, and each step runs three queries. An
            // Interval of zero or less never moves the pointer forward, so the loop never ends.
            while (pointer <= reportPreOrderPerTimeQuery.To)
            {
                // Both ends of each window are inclusive, so a record created exactly at a
                // boundary is counted in two adjacent windows.
                var periodTo = pointer.AddHours(reportPreOrderPerTimeQuery.Interval);

                // order payments
                var orderSql = $"SELECT o.id as \"OrderId\",  o.number as \"OrderNumber\", o.total as \"Total\", o.order_status as \"OrderStatus\" from order_info o where o.created_at >= :from and o.created_at <= :to and o.order_status in (0, 1, 5, 6) ";
                List<OrderReportDto2> orders = await _dbContext.Set<OrderReportDto2>().FromSqlRaw(
                        orderSql,
                        new NpgsqlParameter("from", pointer),
                        new NpgsqlParameter("to", periodTo)
                        ).ToListAsync();


                // debts
                var debts = await _dbContext.Debts
                    .Where(t => t.CreatedAt >= pointer && t.CreatedAt <= periodTo)
                    .ToListAsync();

                // self prices
                string sqlSelfPrices = $@"select SUM(c.required_quantity * c.self_price) as ""SelfPrice""
                        from(select b.id as order_id, CASE WHEN a.count > a.approved_count
                        THEN a.count ELSE a.approved_count END as required_quantity, (m.self_price / m.quantity) as self_price
                        from order_item a
                        join order_info b on b.id = a.order_id
                        JOIN order_item_modification g ON g.order_item_id = a.id
                        join order_modification m on m.id = g.modification_id
                        WHERE b.created_at >= :from and b.created_at <= :to
                        and b.order_status in (0, 1, 5, 6)
                        and g.is_deleted = false
                        and a.deleted_at is null
                        and a.approved_count > 0
                        union all
                        select x.order_info_id as order_id, CASE WHEN x.count > x.cooked_count 
                        THEN x.count ELSE x.cooked_count END as required_quantity, (z.self_price / z.quantity) as self_price
                        from order_item x
                        left join order_info y on y.id = x.order_info_id
                        left join product_component z on x.product_component_id = z.id
                        WHERE y.created_at >= :from and y.created_at <= :to
                        and y.order_status in (0, 1, 5, 6)
                        and x.deleted_at is null
                        and x.cooked_count > 0) c ";

            SelfPricesDto? selfPricesDto = await _dbContext.Set<SelfPricesDto>().FromSqlRaw(
                        sqlSelfPrices,
                        new NpgsqlParameter("from", pointer),
                        new NpgsqlParameter("to", periodTo)
                        ).FirstOrDefaultAsync();
                decimal selfPriceTotal = selfPricesDto != null ? selfPricesDto.SelfPrice : 0;

                // result
                var totalAmount = orders.Sum(t => t.Total) + debts.Sum(t => t.Amount);
                result.Add(new ReportPreOrderPerTimeInterval { From = pointer, To = periodTo, Amount = totalAmount, PlannedProfit = totalAmount - selfPriceTotal });

                // go to next step
                pointer = pointer.AddHours(reportPreOrderPerTimeQuery.Interval);
            }

            return result;
        }
#endif

        #endregion

        #region Ingredient History
#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.IngredientMovement.cs
        public async Task<PaginationIngredientMovementObject<ReportIngredientHistoryDto>> GenerateIngredientMovement(ReportIngredientHistoryQuery reportIngredientHistoryQuery)
        {
            RawSqlPagedQuery _ingredientsPagedQuery;
            RawSqlPagedQuery _ingredientsTotalsQuery;

            if (reportIngredientHistoryQuery.IngredientId is not null && reportIngredientHistoryQuery.WarehouseId is not null)
            {
                _ingredientsPagedQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLPerIngredientAndWarehouse(
                    reportIngredientHistoryQuery.IngredientId,
                    reportIngredientHistoryQuery.WarehouseId
                )).AddParameter("from", reportIngredientHistoryQuery.From).AddParameter("to", reportIngredientHistoryQuery.To);

                _ingredientsTotalsQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLTotalsForPerIngredientAndWarehouse(
                    reportIngredientHistoryQuery.IngredientId,
                    reportIngredientHistoryQuery.WarehouseId
                )).AddParameter("from", reportIngredientHistoryQuery.From).AddParameter("to", reportIngredientHistoryQuery.To);
            }
            else if (reportIngredientHistoryQuery.IngredientId is not null && reportIngredientHistoryQuery.WarehouseId is null)
            {
                _ingredientsPagedQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLPerIngredientRaw(
                    reportIngredientHistoryQuery.IngredientId
                )).AddParameter("from", reportIngredientHistoryQuery.From).AddParameter("to", reportIngredientHistoryQuery.To);

                // The same totals query serves every filter combination; here WarehouseId is
                // passed as null, so the totals follow whatever that query builder does with a
                // null warehouse.
                _ingredientsTotalsQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLTotalsForPerIngredientAndWarehouse(
                    reportIngredientHistoryQuery.IngredientId,
                    reportIngredientHistoryQuery.WarehouseId
                )).AddParameter("from", reportIngredientHistoryQuery.From).AddParameter("to", reportIngredientHistoryQuery.To);
            }
            else if (reportIngredientHistoryQuery.IngredientId is null && reportIngredientHistoryQuery.WarehouseId is not null)
            {
                _ingredientsPagedQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLPerWarehouseRaw(
                    reportIngredientHistoryQuery.WarehouseId
                )).AddParameter("from", reportIngredientHistoryQuery.From).AddParameter("to", reportIngredientHistoryQuery.To);

                _ingredientsTotalsQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLTotalsForPerIngredientAndWarehouse(
                    reportIngredientHistoryQuery.IngredientId,
                    reportIngredientHistoryQuery.WarehouseId
                )).AddParameter("from", reportIngredientHistoryQuery.From).AddParameter("to", reportIngredientHistoryQuery.To);
            }
            else
            {
                _ingredientsPagedQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLRaw())
                    .AddParameter("from", reportIngredientHistoryQuery.From)
                    .AddParameter("to", reportIngredientHistoryQuery.To);

                _ingredientsTotalsQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLTotalsForRaw())
                        .AddParameter("from", reportIngredientHistoryQuery.From)
                        .AddParameter("to", reportIngredientHistoryQuery.To);
            }

            // RawSqlPagedQuery takes a zero-based page index, so the one-based CurrentPage is
            // reduced by one here.
            var pagedResult = await _ingredientsPagedQuery.GetQueryResultAsync<ReportIngredientHistoryDto2>(_dbContext, reportIngredientHistoryQuery.CurrentPage - 1, reportIngredientHistoryQuery.PageSize);

            var pagedResultGroupped = pagedResult.AsEnumerable().GroupBy(t => new { t.IngredientId, t.IngredientTitle, t.WarehouseId, t.WarehouseTitle, }).Select(g => new ReportIngredientHistoryDto
            {
                IngredientId = g.Key.IngredientId,
                IngredientTitle = g.Key.IngredientTitle,
                WarehouseId = g.Key.WarehouseId,
                WarehouseTitle = g.Key.WarehouseTitle,
                In = g.Sum(t => t.InAmount),
                WasInStock = g.Sum(t => t.WasInStock),
                Writeoff = g.Sum(t => t.WriteOffAmount),
                Outcome = g.Sum(t => t.OutcomeAmount),
                LastPrice = g.Max(t => t.LastPrice),
                WasInStockSum = g.Sum(t => t.WasInStockSum),
                InSum = g.Sum(t => t.InSum),
                WriteOffSum = g.Sum(t => t.WriteOffSum),
                OutcomeSum = g.Sum(t => t.OutcomeSum),
                RealRemainSum = g.Sum(t => t.RealRemainSum),
                RealRemain = g.Sum(t => t.RealRemain)
            }).ToList();

            var eachRow = new List<ReportIngredientHistoryDto>();

            foreach (var row in pagedResultGroupped)
            {
                var subQuery = new RawSqlPagedQuery(IngredientMovementQuery.SQLIngredientSubItemsPerRow(
                    row.IngredientId,
                    row.WarehouseId
                ))
                .AddParameter("from", reportIngredientHistoryQuery.From)
                .AddParameter("to", reportIngredientHistoryQuery.To);

                // Page index 0 with int.MaxValue as size fetches every sub-row for this ingredient
                // and warehouse pair within the period.
                var subQueryResult = await subQuery.GetQueryResultAsync<ReportIngredientHistoryDto2>(_dbContext, 0, int.MaxValue);

                var subQueryGroupped = subQueryResult.AsEnumerable().GroupBy(t => new { t.IngredientId, t.IngredientTitle, t.WarehouseId, t.WarehouseTitle, }).Select(g => new ReportIngredientHistoryDto
                {
                    IngredientId = g.Key.IngredientId,
                    IngredientTitle = g.Key.IngredientTitle,
                    WarehouseId = g.Key.WarehouseId,
                    WarehouseTitle = g.Key.WarehouseTitle,
                    In = g.Sum(t => t.InAmount),
                    WasInStock = g.Sum(t => t.WasInStock),
                    Writeoff = g.Sum(t => t.WriteOffAmount),
                    Outcome = g.Sum(t => t.OutcomeAmount),
                    LastPrice = g.Max(t => t.LastPrice),
                    WasInStockSum = g.Sum(t => t.WasInStockSum),
                    InSum = g.Sum(t => t.InSum),
                    WriteOffSum = g.Sum(t => t.WriteOffSum),
                    OutcomeSum = g.Sum(t => t.OutcomeSum),
                    RealRemainSum = g.Sum(t => t.RealRemainSum),
                    RealRemain = g.Sum(t => t.RealRemain)
                }).ToList();

                var currentSubRow = subQueryGroupped.FirstOrDefault();
                var prevSubRow = eachRow.LastOrDefault();

                // A row whose sub-query returns nothing keeps its grouped values and is still
                // added, but it breaks no chain: the next row takes it as its previous row.
                if (currentSubRow is not null)
                {
                    if (prevSubRow is not null)
                    {
                        // Remains are carried from the row before, not read per row: the previous
                        // remains minus that row's net movement (InSum less OutcomeSum less
                        // WriteOffSum). So this loop depends on the order of pagedResultGroupped,
                        // and the first row on the page seeds the chain.
                        decimal remains = prevSubRow.Remains - (prevSubRow.InSum - prevSubRow.OutcomeSum - prevSubRow.WriteOffSum);
                        row.Remains = (decimal)remains;
                        row.SubTotal = currentSubRow.Remains - row.Remains;
                        row.SubTotalSum = row.Remains * row.LastPrice;
                    }
                    else
                    {
                        // With no previous row on this page, the chain starts from the stock held
                        // at the start of the period for this ingredient and warehouse.
                        row.Remains = currentSubRow.WasInStock;
                    }
                }

                eachRow.Add(row);
            }


            // Only the first totals row is read; with no rows, every total in the result stays at
            // the default of a new ReportIngredientHistoryTotalsDto.
            var totalsResult = await _ingredientsTotalsQuery.GetQueryResultAsync<ReportIngredientHistoryTotalsDto>(_dbContext, 0, 1);
            var _resultTotal = new ReportIngredientHistoryTotalsDto();
            if (totalsResult.Any())
                _resultTotal = totalsResult.First();

            return new PaginationIngredientMovementObject<ReportIngredientHistoryDto>
            {
                ItemsCount = (int)pagedResult.TotalCount,
                Items = eachRow,
                In = _resultTotal.InAmount,
                WasInStock = _resultTotal.WasInStock,
                Writeoff = _resultTotal.WriteOffAmount,
                Outcome = _resultTotal.OutcomeAmount,
                LastPrice = _resultTotal.LastPrice,
                WasInStockSum = _resultTotal.WasInStockSum,
                InSum = _resultTotal.InSum,
                WriteOffSum = _resultTotal.WriteOffSum,
                OutcomeSum = _resultTotal.OutcomeSum,
                RealRemain = _resultTotal.RealRemain,
                RealRemainSum = _resultTotal.RealRemainSum
            };

        }
#endif

        public async Task<IEnumerable<ReportIngredientHistoryDetailDto>> GenerateIngredientMovementDetail(ReportIngredientHistoryDetailQuery reportIngredientHistoryDetailQuery)
        {
            // validation
            var ingredientId = reportIngredientHistoryDetailQuery.IngredientId;
            var warehouseId = reportIngredientHistoryDetailQuery.WarehouseId;
            var from = reportIngredientHistoryDetailQuery.From;
            var to = reportIngredientHistoryDetailQuery.To;

            // Both ids are required; zero is taken as not given, and the method throws before any
            // query runs.
            if (ingredientId == 0 || warehouseId == 0)
            {
                throw new ArgumentException("IngredientId и WarehouseId обязательны.");
            }

            // exec query
            var _ingredientsDetailQueryEach = await _dbContext.Set<ReportIngredientHistoryDetailDto2>().FromSqlRaw(
                IngredientMovementQuery.SQLPerOne,
                new NpgsqlParameter("ingredientId", ingredientId),
                new NpgsqlParameter("warehouseId", warehouseId),
                new NpgsqlParameter("from", from),
                new NpgsqlParameter("to", to)
                ).ToListAsync();

            // map to list
            var result = _ingredientsDetailQueryEach.Select(t => new ReportIngredientHistoryDetailDto
            {
                Date = t.Date,
                Id = t.Id,
                Income = t.Income,
                Outcome = t.Outcome,
                SelfPrice = t.SelfPrice,
                Type = (ReportIngredientHistoryType)t.Type,
                WarehouseId = t.WarehouseId,
                WarehouseTitle = t.WarehouseTitle
            });

            return result;
        }
        #endregion

        #region OrderSummary

#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.DebtReport.cs
        public async Task<PaginationDebtObject<DebtDto>> GenerateDebtReport(ReportDebtQuery reportDebtQuery)
        {
            // The debt filters run in the database, and paging is then done in memory so that the
            // totals and dates can cover every matching debt.
            var _orderQuery = _dbContext.Debts
                .OrderByDescending(t => t.CreatedAt)
                .Where(t => t.CreatedAt >= reportDebtQuery.From && t.CreatedAt <= reportDebtQuery.To);

            if (reportDebtQuery.PaymentTypeId is not null)
                _orderQuery = _orderQuery.Where(t => t.PaymentTypeId == reportDebtQuery.PaymentTypeId);

            if (!string.IsNullOrWhiteSpace(reportDebtQuery.CustomerName))
                _orderQuery = _orderQuery.Where(t => t.CustomerName.Contains(reportDebtQuery.CustomerName));

            if (!string.IsNullOrWhiteSpace(reportDebtQuery.ExcludeCustomerName))
            {
                // The excluded names are split on commas and matched exactly, with no trimming, so
                // "A, B" will not exclude "B".
                var excn = reportDebtQuery.ExcludeCustomerName.Split(',');
                _orderQuery = _orderQuery.Where(t => !excn.Contains(t.CustomerName));
            }

            if (reportDebtQuery.WorkerId is not null)
                _orderQuery = _orderQuery.Where(t => t.WorkerId == reportDebtQuery.WorkerId);

            var debtList = await _orderQuery.ToListAsync();

            var pagedData = debtList.AsQueryable().Skip((reportDebtQuery.CurrentPage - 1) * reportDebtQuery.PageSize)
                .Take(reportDebtQuery.PageSize).Adapt<List<DebtDto>>();
            var totalCount = debtList.Count;
            var debtAmount = debtList.Sum(t => t.Amount);
            var debtAmountWithConvertedCurrency = debtList.Sum(t => t.AmountConverted);

            return new PaginationDebtObject<DebtDto>
            {
                Items = pagedData,
                ItemsCount = totalCount,
                Total = debtAmount,
                TotalWithConvertationcurrency = debtAmountWithConvertedCurrency,
                Dates = debtList.Select(t => t.CreatedAt).Distinct()
            };
        }
#endif
        #endregion
    }
}
