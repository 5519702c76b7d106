using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Mapster;
using Microsoft.EntityFrameworkCore;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models.ReportModels;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        /// <summary>
        /// Merges a customer's debts and debt repayments into one list, newest first. The IsDebt
        /// and IsPayment flags tell the two kinds apart.
        /// </summary>
        public async Task<CustomerDebtDetailedDto> GenerateDetailedDebtByCustomerList(ReportDebtsDetailByCustomerQuery reportQuery)
        {
            var query = _dbContext.OrderDebts.Where(f => f.CustomerId == reportQuery.CustomerId);
            
            var debts = await query.Select(f => new CustomerDebtDetailedItemDto
            {
                Amount = f.Amount,
                Date = f.Created,
                DebtId = f.Id,
                IsDebt = true,
                WorkerShiftId = f.Order.WorkerShiftId,
                OrderId = f.OrderId,
                WorkerName = f.Worker.Name,
                DueDate = f.DueDate
            }).ToListAsync();
            
            // Payments are collected through the same customer filter, so only repayments of this
            // customer's debts appear here. DebtId holds the payment's own id, not the id of the
            // debt it repays.
            var payments = await query.SelectMany(f => f.PayedOrderDebts).Select(f => new CustomerDebtDetailedItemDto
            {
                Amount = f.Amount,
                Date = f.Created,
                DebtId = f.Id,
                IsPayment = true,
                WorkerShiftId = f.WorkerShiftId,
                PaymentDebtId = f.Id,
                PaymentMethod = f.PaymentMethod.Title,
                WorkerName = f.Worker.Name
            }).ToListAsync();

            var customers = await _dbContext.Customers.Where(f=>f.Id==reportQuery.CustomerId).Select(f => new CustomerDebtDetailedDto
            {
                CustomerId = f.Id,
                Name = f.FIO,
                PhoneNumber = f.PhoneNumber,
            }).FirstOrDefaultAsync();
            // FirstOrDefaultAsync returns null for an unknown customer, and this assignment then
            // throws a NullReferenceException.
            customers.Items = debts.Concat(payments).OrderByDescending(f => f.Date);
            return customers;
        }

#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.AbcXyzReport.cs
        public async Task<IEnumerable<ABCXYZResult>> GenerateABCXYZByProducts(ABCZYZQuery aBCZYZQuery)
        {
            var query = _dbContext.OrderItems.AsQueryable();
            
            if (aBCZYZQuery.OrderType != null)
            {
                query = query.Where(o => o.Order.OrderType == aBCZYZQuery.OrderType);
            }

            if (aBCZYZQuery.WorkShiftId != null)
            { 
                query = query.Where(o => o.Order.WorkerShiftId == aBCZYZQuery.WorkShiftId);
            }
            else
            {
                // Without a shift, the range applies to the order's Closed time, not its Created
                // time.
                query = query.Where(o => o.Order.Closed >= aBCZYZQuery.FromDate && o.Order.Closed <= aBCZYZQuery.ToDate); 
            }

             // Turnover here is the header price minus the discounted header price, which is the
             // discount amount per header. OverPaidAmount headers are left out. Each header
             // triggers two subqueries, so the cost grows with the number of headers.
             var projectedQuery = query.Select(o => new
            {
                ThisMonth = new
                {
                    TurnoverProfit =  o.Headers.OrderItemHeaders.Select( 
                        f => 
                            _dbContext.OrderItemHeaders.Where(
                                                            h => h.HeaderId == f.HeaderId 
                                                                && h.OrderId == o.OrderId 
                                                                && h.OrderItemId == o.Id
                                                                && h.HeaderType != HeaderItemType.OverPaidAmount).ToList().Sum(g => g.CountedPrice) 
                                                            - 
                                                            _dbContext.OrderItemHeaders.Where(
                                                                                            h => h.HeaderId == f.HeaderId 
                                                                                                && h.OrderId == o.OrderId 
                                                                                                && h.OrderItemId == o.Id
                                                                                                && h.HeaderType != HeaderItemType.OverPaidAmount)
                                                                                                .ToList().Sum(g => g.CountedPriceWithDiscount)).Sum(),
                    Product = o.Product.Product,
                }
            }).OrderByDescending(o => o.ThisMonth.TurnoverProfit).ToList();

             var turnoverProfitSum = projectedQuery.Sum(o =>o.ThisMonth.TurnoverProfit);

             // The limits are 80% and 95% of total turnover, and the caller truncates them to int.
             // For example, a total of 1234.5 gives limits of 987 and 1172.
             var firstLimitResult = turnoverProfitSum * 80 / 100;     
             var secondLimitResult = turnoverProfitSum * 95 / 100;
             IEnumerable<ABCXYZResult> result = null;
             result = projectedQuery.Select(o => new ABCXYZResult
            {
                ProductId = o.ThisMonth.Product.Id,
                ProductCategory = o.ThisMonth.Product.ProductCategory,
                ProductName = o.ThisMonth.Product.Title,
                Profit = 0,
                Turnover = o.ThisMonth.TurnoverProfit,
                ABCXYZCategoryDuringMonth = GetABCCategory((int)firstLimitResult, (int)secondLimitResult, projectedQuery.Select(o => new ABCXYZResult { Turnover = o.ThisMonth.TurnoverProfit}).ToList(), new ABCXYZResult { Turnover = o.ThisMonth.TurnoverProfit }, f => { return f.Turnover; }),
                ABCXYZCategoryPreviousMonth = GetABCCategory((int)firstLimitResult, (int)secondLimitResult, projectedQuery.Select(o => new ABCXYZResult { Turnover = o.ThisMonth.TurnoverProfit }).ToList(), new ABCXYZResult { Turnover = o.ThisMonth.TurnoverProfit }, f => { return f.Turnover; }),
                XYZCategory = GetXYZCategory(100)
            }).ToList();

            return result;
        }
#endif

        /// <summary>
        /// Ranks one item by cumulative share: the running sum of func over sortedList, up to and
        /// including the item, is compared with the A and B limits. The list must already be sorted
        /// in descending order for the Pareto split to mean anything.
        /// </summary>
        private string GetABCCategory(int aLimit, int bLimit, IEnumerable<ABCXYZResult> sortedList, ABCXYZResult aBCXYZResult, Func<ABCXYZResult, decimal> func)
        {
            var list = sortedList.ToList();
            // IndexOf uses reference equality unless ABCXYZResult overrides Equals. A freshly
            // created object is then never found, and every product falls into C.
            int position = list.IndexOf(aBCXYZResult);

          
            if(position == -1)
            {
                return "C";
            }

            decimal a_counter;
            a_counter = 0;
            // The sum includes the item itself. With turnovers 50, 30 and 20 and limits 80 and 95,
            // the sums are 50, 80 and 100, which gives A, A and C.
            for (var index = 0; index <= position; index++)
            {
                a_counter += func(list[index]);
            }

            if (a_counter <= aLimit)
            {
                return "A";
            }
            else 
            if (a_counter <= bLimit)
            {
                return "B";
            }
            else
            {
                return "C";
            }
        }

        private string GetXYZCategory(decimal cv)
        {
            // The thresholds are the coefficient of variation in percent: below 10 is X, below 25
            // is Y, and anything else is Z. The only caller passes 100, so every product gets Z.
            if (cv < 10)
            {
                return "X";
            } 
            
            if (cv < 25)
            {
                return "Y";
            }
            return "Z";
        }

#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.WorkerReport.cs
        public async Task<WorkerReportModelData> GenerateWorkerReport(WorkerReportQuery request)
        {
            var q = _dbContext.WorkerShifts
                .AsNoTracking()
                .Where(f => !f.Worker.IsDeleted);

            if(request.ShiftId != null)
            {
                q = q.Where(f => f.Id == request.ShiftId);
            }
            else
            {
                // The range compares calendar dates of the shift start, so ToDate includes that
                // whole day.
                q = q.Where(f => f.Created.Date >= request.FromDate && f.Created.Date <= request.ToDate);
            }

            // GroupJoin keeps shifts that have no orders, and those come back with an empty Orders
            // list. Only paid, closed, non-deleted orders that belong to a shift take part.
            var query = q.GroupJoin(_dbContext.Orders.Where(f => !f.IsDeleted && f.WorkerShiftId > 0)
                    .Include(f => f.OrderItems)
                    .ThenInclude(f => f.OrderItemHeaders).ThenInclude(f => f.Header)
                    .Include(f => f.PaymentDetails).ThenInclude(f => f.PaymentMethod)
                    .Where( (o)=> o.Closed != DateTime.MinValue && o.IsPayed == true),
                shift => shift.Id,
                order => order.WorkerShiftId,
                (shift, orders) => new 
                { 
                    Shift = shift, 
                    Orders = orders.Where(p => 
                                             p.Created.Date >= shift.Created.Date
                                            && (shift.Closed == DateTime.MinValue || p.Closed.Date <= shift.Closed.Date)
                                            ),
                    ExtraCharges = 0,
                    WorkerShiftExtraChargesVuetifyDTOs = _dbContext.WorkerShiftExtraCharges
                                            .Where(p => !p.IsDeleted && p.WorkerShiftId ==  shift.Id)
                                            .ProjectToType<WorkerShiftExtraChargesVuetifyDTO>(),
                    EndTotal = 0
                });
            var report = new WorkerReportModelData();
            var items = await query.ToListAsync();

            report.Items = items.Select(f =>
                new WorkerReportModel.Item()
                {
                    ShiftExpanses = 0,
                    Shift = f.Shift.Adapt<WorkerReportModel.Shift>(),

                    WorkerShiftExtraChargesVuetifyDTO = f.WorkerShiftExtraChargesVuetifyDTOs,

                    Orders = f.Orders.Select(order => new WorkerReportModel.Order()
                    {
                        UniqueId = order.UniqueId,
                        Total = order.IsSessionOrder ? 0 : order.Total,
                        Id = order.Id,
                        Name = order.Name,
                        Comment = order.Comment,
                        WorkerShiftId = order.WorkerShiftId,
                        Number = order.Number,
                        IsSessionOrder = order.IsSessionOrder,
                        CustomerId = order.CustomerId,
                        Created = order.Created,
                        OrderType = order.OrderType.ToString(),
                        DeliverPrice = order.DeliverPrice,
                        OrderStatus = order.OrderStatus.ToString(),
                        WaiterId = order.WaiterId,
                        IsDiscountPercentage = order.IsDiscountPercentage,
                        Hours = Convert.ToInt16(((order.Closed == DateTime.MinValue ? DateTime.UtcNow : order.Closed) - order.Created).TotalHours).ToString(),

                        Products = order.OrderItems.Select(orderItem => new WorkerReportModel.Product()
                        {
                            UniqueId = orderItem.UniqueId,
                            Amount = orderItem.Count,
                            Price = orderItem.CountedPrice,
                            TotalPay = orderItem.CountedPriceWithDiscount,
                            DiscountPercent = orderItem.DiscountPercent,
                            Title = orderItem.Product.Title,
                            Category = orderItem.Product.CategoryType?.Title,
                            Headers = orderItem.OrderItemHeaders.Select(orderItemHeader =>
                                    new WorkerReportModel.Product.Header()
                                    {
                                        Value = orderItemHeader.Price,
                                        UniqueId = orderItemHeader.UniqueId,
                                        Title = orderItemHeader.HeaderTitle
                                    })
                                .ToList()
                        }).ToList(),

                        Payments = order.PaymentDetails.Select(payment =>
                            new WorkerReportModel.Payment()
                            {
                                Id = payment.Id,
                                UniqueId = payment.UniqueId,
                                Amount = payment.Amount,
                                Title = payment.PaymentMethod.Title,
                                Type = payment.PaymentMethod.Type
                            })
                    })
                }).ToList();

            return report;
        }
#endif

        public bool FilterByCreatedDate { get; set; } = false;

#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.OverallReport.cs
        public async Task<ReportOverall> GenerateOverallReport(ReportOverallQuery query)
        {
            var scope = await ResolveScopeAsync(query);

            // The order aggregates also decide the counts and return totals, so they must follow
            // the same scope as every other figure in the report.
            var order = await GetOrders(scope, true); // agregaty z Orders w scope
            var transactions = await GetTransactions(scope); // OrderPayment
            var debtPayment = await GetDebtPayments(scope);
            var debtAmount = await CalculateDebtAmountInRange(scope);

            // Payments are split by the exact Polish type labels. Any other label is counted in
            // neither sum.
            var payedOut = transactions.Where(t => t.TransactionType == "Wypłata").Sum(t => t.Amount);
            var payedIn = transactions.Where(t => t.TransactionType == "Wpłata").Sum(t => t.Amount);

            var report = new ReportOverall
                {
                    OrderCount = order.OrderCount, 
                    OrderTotalAmount = order.OrdersTotalAmount, 
                    OrderItemCount = order.OrderItemCount, 
                    HasOnline = order.HasOnline,
                    FromDate = scope.From, 
                    ToDate = scope.To, 
                    SelectedShift = scope.SelectedShift, 

                    LastShifts = await GetLastShiftData(scope), 

                    DeliveryPriceAmount = await GetDeliveryPriceAmount(scope), 

                    AverageBill = await CalculateAverageBill(scope), 

                    OrderDebt = debtAmount,  // Należność
                    OrderDebtPayment = debtPayment.Sum(a => a.PaymentAmount), // Wpłaty należności

                    TransactionPaymentOut = payedOut, 
                    TransactionPaymentIn = payedIn, 

                    ServicePercentage = await CalculateServicePercentage(scope), 
                    ServicePercentagePayments = await GetPaymentsForServicePercentage(scope), 

                    Transactions = await GetTransactions(scope),

                    ReturnOrderProductCount = order.ReturnOrderProductCount, 
                    ReturnOrderPayments = await GetReturnOrderPayments(scope), 
                    ReturnOrderTotalAmount = order.ReturnOrderTotalAmount 
                };
            
            return report;
        }
#endif

        
        // ======== SCOPE ========

#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.OverallScopeAndTransactions.cs (GetReportScope)
        private async Task<ReportScope> ResolveScopeAsync(ReportOverallQuery q)
        {
            WorkerShift shift = null;

            if (q.ShiftId.HasValue)
            {
                shift = await _dbContext.WorkerShifts
                                .AsNoTracking()
                                .FirstOrDefaultAsync(s => s.Id == q.ShiftId.Value);
            }

            // Jeżeli użytkownik wybrał zmianę - zakres dtości na podstawie zmiany
            if (shift != null)
            {
                // The name endedUp is true while the shift is still open, and the end of the range
                // then becomes the current local time. For a closed shift, the stored Created and
                // Closed values are used as they are.
                var endedUp = shift.Closed == DateTime.MinValue; // jeżeli zmiana wciąz trwa - wskazuj obecną godzinę
                var from = endedUp ? shift.Created.ToUniversalTime().ToLocalTime() : shift.Created;
                var to = endedUp ? DateTime.UtcNow.ToLocalTime() : shift.Closed;
                return new ReportScope(FilterOnlyPayed: true,
                                       ShiftId: q.ShiftId,
                                       OrderType: q.OrderType,
                                       From: from,
                                       To: to,
                                       SelectedShift: shift);
            }

            // A missing or unknown shift id falls back to the query's date range while keeping
            // ShiftId. The builders then filter by both the range and that id.
            return new ReportScope(FilterOnlyPayed: true,
                           ShiftId: q.ShiftId,
                           OrderType: q.OrderType,
                           From: q.FromDate,
                           To: q.ToDate,
                           SelectedShift: null);
        }
#endif

        // ======== QUERY BUILDERS ========

        private IQueryable<Order> BuildOrdersQuery(ReportScope scope, bool filterOnlyPayed, bool filterByCreatedDate)
        {
            IQueryable<Order> q = _dbContext.Orders.AsNoTracking();

            if (filterOnlyPayed) q = q.OnlyPayed();
            if (scope.OrderType is not null) q = q.Where(t => t.OrderType == scope.OrderType.Value);

            if (scope.ByShift)
            {
                // A by-shift scope without an id returns an empty in-memory queryable. Async EF
                // operators such as SumAsync throw on it because it has no async provider.
                if (scope.ShiftId is null) return Enumerable.Empty<Order>().AsQueryable();
                var sid = (int)scope.ShiftId;
                q = q.Where(o => o.WorkerShiftId == sid);
            }
            else
            {
                // This filter applies only in range mode, so a shift id left over from an unknown
                // shift narrows the range to that shift's orders.
                q = q.WhereIf(scope.ShiftId != null, o => o.WorkerShiftId == scope.ShiftId);
                // Jeżeli wybrana godzina to właczenie/wyłącznie zamówienie nieopłacone jeżeli opłach to po dacie, w innym przypadkuj po dacie zamknięcie
                if(filterByCreatedDate)
                {
                   q = q.Where(o=> o.Created >= scope.From && o.Created <= scope.To);
                }
                else
                {
                   q = q.Where(o => o.Closed >= scope.From && o.Closed <= scope.To);
                }
            }

            return q;
        }

        private IQueryable<OrderItem> BuildOrderItemsQuery(ReportScope scope)
        {
            IQueryable<OrderItem> q = _dbContext.OrderItems.OnlyPayed();

            if (scope.OrderType is not null) q = q.Where(t => t.Order.OrderType == scope.OrderType.Value);

            if (scope.ByShift)
            {
                if (scope.ShiftId is null) return Enumerable.Empty<OrderItem>().AsQueryable();
                var sid = (int)scope.ShiftId;
                q = q.Where(i => i.Order.WorkerShiftId == sid);
            }
            else
            {
                // Items are always matched by Closed time in range mode, and unlike orders they
                // ignore FilterByCreatedDate.
                q = q.Where(i => i.Order.Closed >= scope.From && i.Order.Closed <= scope.To)
                     .WhereIf(scope.ShiftId != null, o => o.Order.WorkerShiftId == scope.ShiftId);
            }

            return q;
        }

        private IQueryable<OrderPayment> BuildOrderPaymentsQuery(ReportScope scope)
        {
            // Payments of orders that are still open are left out, since an open order has Closed
            // equal to MinValue.
            IQueryable<OrderPayment> payment = _dbContext.OrderPayments.AsNoTracking().OnlyPayed()
                                                                .Where(t => t.Order.Closed != DateTime.MinValue);
            if (scope.OrderType is not null) payment = payment.Where(t => t.Order.OrderType == scope.OrderType.Value);

            if (scope.ByShift)
            {
                if (scope.ShiftId is null) return Enumerable.Empty<OrderPayment>().AsQueryable();
                var sid = (int)scope.ShiftId;
                payment = payment.Where(p => p.Order.WorkerShiftId == sid);
            }
            else
            {
                payment = payment.Where(p => p.Order.Closed >= scope.From && p.Order.Closed <= scope.To)
                                 .WhereIf(scope.ShiftId != null, o => o.Order.WorkerShiftId == scope.ShiftId);
            }
            return payment;
        }

        // ======== CALCULATIONS ========

        private async Task<IEnumerable<LastShiftData>> GetLastShiftData(ReportScope scope)
        {
            // Only a by-shift report shows the other shifts.
            if (scope.ByShift == false) return Enumerable.Empty<LastShiftData>(); //Need only for getting other shifts

            int lastNCount = 3; // Last shift + Number of extra shifts

            // Open shifts come first, newest by id first. If fewer than three are open, the newest
            // remaining shifts, open or closed, fill up the list to three.
            var lastNShifts = await _dbContext.WorkerShifts.AsNoTracking()
                                                           .OrderByDescending( x => x.Id )
                                                           .Where( x => x.Closed == DateTime.MinValue )
                                                           .Where(x => !x.Worker.IsDeleted)
                                                           .Select( ShiftProjection() )
                                                           .Take( lastNCount )
                                                           .ToListAsync();
            if (lastNShifts.Count != lastNCount)
            {
                var alreadyShiftsId = lastNShifts.Select( t => t.ShiftId );
                // For example, with one open shift, two more shifts are fetched, skipping the ids
                // already in the list.
                var missedShiftsCount = lastNCount - lastNShifts.Count;

                var additionalShifts = await _dbContext.WorkerShifts.AsNoTracking()
                                       .OrderByDescending( x => x.Id )
                                       .Where(x => !x.Worker.IsDeleted)
                                       .Where(x => !alreadyShiftsId.Contains(x.Id))
                                       .Select( ShiftProjection() )
                                       .Take( missedShiftsCount )
                                       .ToListAsync();

                lastNShifts.AddRange(additionalShifts);
            }

            return lastNShifts;
        }

        private static System.Linq.Expressions.Expression<Func<WorkerShift, LastShiftData>> ShiftProjection()
        => shift => new LastShiftData()
        {
            ClosedAt = shift.Closed == DateTime.MinValue ? null : shift.Closed,
            CreatedAt = shift.Created,
            ShiftId = shift.Id,
            WorkerId = shift.WorkerId,
            WorkerName = shift.Worker.Name,
            WorkerType = shift.Worker.WorkerType
        };

       
        private async Task<decimal> GetDeliveryPriceAmount(ReportScope scope)
        {
            return await BuildOrdersQuery(scope, filterOnlyPayed: true, FilterByCreatedDate)
                                                            .Where(t => t.DeliveryPriceIncluded)
                                                            .SumAsync(t => t.DeliverPrice);
        }

        private async Task<decimal> GetAverageBill(ReportScope scope)
        {
            var baseQuery = BuildOrdersQuery(scope, filterOnlyPayed: true, FilterByCreatedDate);
            // The AnyAsync check is needed because AverageAsync throws on an empty sequence. Empty
            // input yields 0.
            return await baseQuery.AnyAsync()
                               ? await baseQuery.AverageAsync(t => t.Total)
                               : 0;
        }

#if false // another version of this report (tables/types not in this program); the contract method is served by ReportService.OverallScopeAndTransactions.cs
        private async Task<IEnumerable<TransactionInOverallReport>> GetTransactions(ReportScope scope)
        {
            var allPayments = await BuildOrderPaymentsQuery(scope)
                                                    .Select(update => new TransactionInOverallReport()
                                                    {
                                                        Id = update.Id,
                                                        Created = scope.UsingTimeRange ? TimeZoneInfo.ConvertTimeFromUtc(update.Created, TimeZoneInfo.Local) : DateTime.MinValue,
                                                        Order = update.Order,
                                                        Amount = update.Amount,
                                                        IsAutomatic = update.IsAutomatic,
                                                        PaymentMethod = update.PaymentMethod,
                                                        ShiftNumber = update.Order.WorkerShift.Number,
                                                        WorkerName = update.WorkerShift.Worker.Name,
                                                    })
                                                    .AsQueryable()
                                                    .ToAdaptedList();
            return allPayments;
        }
#endif

        private async Task<decimal> GetDebtAmount(ReportScope scope)
        {
            var q = _dbContext.OrderDebts.AsQueryable();
            if (scope.OrderType is not null)
                q = q.Where(t => t.Order.OrderType == scope.OrderType.Value);

            if (scope.ByShift)
            {
                if (scope.ShiftId is null) return 0M;
                var sid = (int)scope.ShiftId;
                q = q.Where(d => d.Order.WorkerShiftId == sid);
            }
            else
            {
                // In range mode debts are matched by their own Created time, not by the order's
                // Closed time, so a debt can fall inside the range while its order does not.
                q= q.Where(d=> d.Created >= scope.From && d.Created <= scope.To)
                    .WhereIf(scope.ShiftId != null, d => d.Order.WorkerShiftId == scope.ShiftId);
            }

            return await q.SumAsync(x => x.Amount);
        }

        private async Task<IEnumerable<OrderPaymentMin>> GetDebtPayments(ReportScope scope)
        {
            var q = _dbContext.PayedOrderDebts.AsQueryable();
            if (scope.OrderType is not null) q = q.Where(t => t.OrderDebt.Order.OrderType == scope.OrderType.Value);

            if (scope.ByShift)
            {
                if (scope.ShiftId is null) return Enumerable.Empty<OrderPaymentMin>();
                var sid = (int)scope.ShiftId;
                q = q.Where(d => d.WorkerShiftId == sid);
            }
            else
            {
                // Repayments are matched by their own date and their own shift, independent of the
                // debt's order.
                q= q.Where(d=> d.Created >= scope.From && d.Created <= scope.To)
                    .WhereIf(scope.ShiftId is not null, d=>d.WorkerShiftId == scope.ShiftId);
            }

            return await q.Select(t => new OrderPaymentMin
            {
                PaymentMethodId = t.PaymentMethodId,
                PaymentType = t.PaymentMethod.Type,
                PaymentAmount = t.Amount,
                PaymentTitle = t.PaymentMethod.Title
            })
                       .ToListAsync();
        }

#if false // another version (automatic payment commission of another program); ReportService.OverallPayments.cs holds CalculateServicePercentage
        private async Task<decimal> CalculateServicePercentage(ReportScope scope)
        {
            var payments = await BuildOrderPaymentsQuery(scope)
                                         .Where(t => t.PaymentMethod.Type == PaymentType.Automatic)
                                                                                .Select(t => new OrderPaymentMin
                                                                                {
                                                                                    PaymentId = t.Id,
                                                                                    PaymentMethodId = t.PaymentMethodId,
                                                                                    OrderId = t.OrderId,
                                                                                    OrderOrderShiftId = t.Order.WorkerShiftId,
                                                                                    PaymentType = t.PaymentMethod.Type,
                                                                                    PaymentAmount = t.Amount,
                                                                                    PaymentTitle = t.PaymentMethod.Title
                                                                                })
                                         .ToListAsync();
            // This Where repeats the type filter already applied in the database query, so it
            // keeps every row.
            decimal amount = payments.Where(p => p.PaymentType == PaymentType.Automatic)
                                     .Sum(t => t.PaymentAmount);

            // FirstAsync throws when no payment method of type Automatic exists, so the whole
            // overall report fails in that case.
            var pm = await _dbContext.PaymentMethods.FirstAsync(t => t.Type == PaymentType.Automatic);
            // This sum covers the paid order items in scope. It runs
            // synchronously, and it is multiplied by the commission factor of the first automatic
            // payment method. For example, 1000 in items with a factor of 0.02 gives 20.
            var totalFactor = BuildOrderItemsQuery(scope)
                                                   .Sum(t => t.CountedPriceWithDiscount)
                              * pm.CommissionFactor;

            // The discard only serves to run the conditional assignment. The amount of automatic
            // payments is subtracted from totalFactor only when the scope is by shift, the
            // last-shift list is not empty and its first entry matches scope.ShiftId. In every
            // other case the full product is returned.
            _ = scope.ByShift is true
                                    && await GetLastShiftData(scope) is var lst && lst.Any()
                                    && lst.First().ShiftId == scope.ShiftId
                  ? totalFactor -= amount //current active shift
                  : 0;
            return totalFactor;
        }
#endif

#if false // another version; ReportService.OverallPayments.cs holds GetReturnOrderPayments
        private async Task<List<PaymentAmountAndType>> GetReturnOrderPayments(ReportScope scope)
        {
            var q = _dbContext.OrderPayments.AsNoTracking().Where(t => t.Amount < 0);
            if (scope.OrderType is not null)
            {
                q = q.Where(t => t.Order.OrderType == scope.OrderType.Value);
            }

            if (scope.ByShift)
            {
                if (scope.ShiftId is null)
                    return new List<PaymentAmountAndType>();
                var shiftId = (int)scope.ShiftId;
                q = q.Where(p => p.Order.WorkerShiftId == shiftId);
            }
            else
            {
                q = q.Where(p => p.Order.Closed >= scope.From && p.Order.Closed <= scope.To);

                if (scope.ShiftId is null == false)
                    q = q.Where(p => p.Order.WorkerShiftId == scope.ShiftId);
            }

            var payments = await q.Select(x => new { x.PaymentMethodId, x.Amount }).ToListAsync();
            // One entry per payment method, and PaymentAmount is the negated sum of that method's
            // return amounts.
            var results = payments.GroupBy(x => x.PaymentMethodId).Select(g => new PaymentAmountAndType
            {
                PaymentMethodId = g.Key,
                PaymentAmount = -g.Sum(t => t.Amount)
            })
                .ToList();
            return results;
        }
#endif
    }
}
