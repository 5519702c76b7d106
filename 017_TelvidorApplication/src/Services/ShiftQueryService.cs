using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Common;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService : IShiftQueryService
    {
        private readonly TelviDorDbContext _dbContext;

        public ShiftQueryService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

#if false // another version (order-type transactions, state history, shift fields of another program); the contract method is served by ShiftQueryService.WorkerShiftList.cs
        public async Task<PaginationWorkerShiftObject<GetWorkerShiftDto>> GetWorkerShifts(DateTime fromDate, DateTime toDate,
            int currentPage, int pageSize)
        {
            // The end date is moved forward one day so the filter keeps shifts created on the last
            // selected day; the upper bound stays inclusive, so a shift created exactly at
            // midnight of the following day is also counted.
            toDate = toDate.AddDays(1);
            var orderQuery = _dbContext.WorkerShifts
                .Where(s => s.Created >= fromDate.ToUniversalTime() && s.Created <= toDate.ToUniversalTime())
                .AsNoTracking();


            // The total is counted before paging so the caller gets the full number of matching
            // shifts, not just the size of the current page.
            var total = await orderQuery.CountAsync();
            var workerShiftQuery = orderQuery.Include(ws => ws.Worker)
                .Select(ws =>
                    new GetWorkerShiftDto()
                    {
                        Id = ws.Id,
                        Created = ws.Created,
                        CashAtStartOfShift = ws.CashAtStartOfShift,
                        CashAtEndOfShift = ws.CashAtEndOfShift,
                        CashAtEndOfShiftFact = ws.CashAtEndOfShiftFact,
                        Closed = ws.Closed,
                        TotalIncomes = ws.TotalIncomes,
                        TotalOutcomes = ws.TotalOutcomes,
                        WorkerId = ws.WorkerId,
                        WorkerName = ws.Worker.Name
                    }
                );

            // Paging is applied only when both values are positive; zero or a negative value for
            // either returns every matching shift on one page.
            if (pageSize > 0 && currentPage > 0)
                workerShiftQuery = workerShiftQuery.Skip((currentPage - 1) * pageSize).Take(pageSize);

            var workerShiftList = await workerShiftQuery.ToListAsync();

            // This second query covers only the shifts on the current page, so the per-shift sums
            // are computed for at most pageSize rows.
            var shiftsIdList = workerShiftList.Select(i => i.Id);
            var shifts = await _dbContext.WorkerShifts
                .Where(ws => shiftsIdList.Contains(ws.Id))
                .Include(st => st.AccountTransactions)
                .ThenInclude(i =>  i.Transactions)
                .Select(i => new
                {
                    ShiftId = i.Id,
                    StornedPayments = i.AccountTransactions.Where(i => i.State == StateType.Rejected)
                        .Sum(i => i.Amount),
                    PrePayments = i.AccountTransactions
                        .Where(i => i.TransactionModelType == TransactionModelType.PrePayment &&
                                    i.State != StateType.Rejected)
                        .Sum(i => i.Amount),
                    Ingredients = i.AccountTransactions.Where(i => i.State != StateType.Rejected)
                        .SelectMany(at => at.Transactions).Where(tt =>
                            tt.PaymentTransactionType == PaymentTransactionType.SystemIngridient &&
                            tt.IsDeleted == false)
                        .Sum(i => i.Amount),
                    ProductAmountBeforeShift = i.AccountTransactions
                        .Where(i => i.State != StateType.Rejected &&
                                    i.WorkerShiftRegistrationType == WorkerShiftRegistrationType.BeforeShift)
                        .SelectMany(at => at.Transactions).Where(tt =>
                            tt.PaymentTransactionType == PaymentTransactionType.SystemProductSellPriceWithoutDiscount &&
                            tt.IsDeleted == false)
                        .Sum(i => i.Amount)
                })
                .ToListAsync();

            // A shift missing from the second query adds zero for its ingredients and stornos
            // because FirstOrDefault returns the default value.
            foreach (var item in workerShiftList)
            {
                // Ingredient cost is added to the stored outcomes before Total is computed, so
                // Total subtracts it through TotalOutcomes.
                item.TotalOutcomes += shifts.Where(w => w.ShiftId == item.Id)
                    .Select(i => i.Ingredients).FirstOrDefault();

                // Total is income plus the before-shift product amount, minus outcomes, minus cash
                // left at the end, minus stornos. For example, with 1000 income, 200 before-shift,
                // 300 outcomes, 100 end cash and 50 storno, the total is 750. Because of operator
                // precedence, "?? 0 * -1" means "?? 0", so the before-shift amount is added, not
                // subtracted.
                item.Total = item.TotalIncomes +
                             (shifts.Where(w => w.ShiftId == item.Id).Select(i => i.ProductAmountBeforeShift)
                                 .FirstOrDefault() ?? 0 * -1)
                             - item.TotalOutcomes - item.CashAtEndOfShift
                             - shifts.Where(w => w.ShiftId == item.Id)
                                 .Select(i => i.StornedPayments).FirstOrDefault();
                item.TotalReturnedPrePayment = shifts.Where(w => w.ShiftId == item.Id)
                    .Select(i => i.StornedPayments)
                    .FirstOrDefault();
            }

            return new PaginationWorkerShiftObject<GetWorkerShiftDto>(workerShiftList, total);
        }
#endif

        /// <summary>
        /// The steps run in a fixed order. Transaction totals overwrite the stored income and
        /// outcome figures, payments then compute Total from those values, and corrections then add
        /// to that Total. Reordering them changes the result. Returns null when the shift id does
        /// not exist.
        /// </summary>
        public async Task<WorkerShiftTransactionDto> GetWorkerShiftDetail(int workerShiftId)
        {
            var workerShift = await LoadWorkerShiftBaseAsync(workerShiftId);
            if (workerShift == null)
            {
                return null;
            }

            // The calls are awaited one at a time because they share one DbContext, and a context
            // does not support concurrent operations.
            await PopulateDebtsPayments(workerShift.WorkerShiftDto);
            await FetchTotalIncomesAndOutcomesIfNeedAsync(workerShift.WorkerShiftDto);
            await PopulatePaymentsAsync(workerShift.WorkerShiftDto);
            await LoadWorkerShiftTransactions(workerShift.WorkerShiftDto);

            return workerShift;
        }

        // Метод для загрузки основных данных
        private async Task<WorkerShiftTransactionDto> LoadWorkerShiftBaseAsync(int workerShiftId)
        {
            // Order, payment and transaction figures are filled by the steps that follow.
            var workerShiftFromBase = await _dbContext.WorkerShifts
                .AsNoTracking()
                .Where(t => t.Id == workerShiftId)
                .Select(shift => new WorkerShiftTransactionDto
                {
                    WorkerShiftDto = new WorkerShiftDto
                    {
                        Id = shift.Id,
                        CreatedAt = shift.Created,
                        CashAtStartOfShift = shift.CashAtStartOfShift,
                        CashAtEndOfShift = shift.CashAtEndOfShift,
                        ClosedAt = shift.Closed,
                        WorkerCreatedId = shift.WorkerId,
                        WorkerCreatedName = shift.Worker.Name,
                        WorkerClosedId = shift.WorkerClosedId,
                        WorkerClosedName = shift.WorkerClosedId.HasValue ? shift.WorkerClosed.Name : null,
                        TerminalId = shift.TerminalId,
                        TerminalCode = shift.TerminalId.HasValue ? shift.Terminal.DisplayShortName : null,
                        FiskalZReportId = shift.FiskalZReportId,
                        Difference = shift.Difference,
                        ShiftDifferenceType = shift.ShiftDifferenceType,
                        IsMigrated = shift.IsMigrated
                    },
                    Terminal = shift.TerminalId.HasValue ? new ShiftTerminalDto
                    {
                        Id = shift.Terminal.Id,
                        DeviceName = shift.Terminal.DeviceName,
                        Token = shift.Terminal.Token,
                        Title = shift.Terminal.Title,
                        ShortName = shift.Terminal.DisplayShortName
                    } : null
                })
                .FirstOrDefaultAsync();

            if (workerShiftFromBase == null)
            {
                return null;
            }

            return workerShiftFromBase;
        }

        // Метод для заполнения статистики по заказам
#if false // another version (order-type transactions, state history, shift fields of another program); PopulateDebtsPayments in ShiftQueryService.ShiftTotals.cs fills the order figures
        private async Task PopulateOrderStatsAsync(WorkerShiftDto workerShiftDto)
        {
            // This uses the link by TransactionModelId and WorkerShift model type, not the
            // WorkerShiftId column.
            var orderQuery = BuildShiftTransactionQuery(workerShiftDto.Id, false);

            var prePaymentOrders = await orderQuery
                .Where(f => f.ModelType == OrderType.PrePayment)
                .ToListAsync();

            // The prepayment count includes rejected ones; the returned count and its amount take
            // only the rejected subset.
            workerShiftDto.CountOrdersPrePayment = prePaymentOrders.Count;
            workerShiftDto.CountReturnedOrdersPrePayment =
                prePaymentOrders.Count(i => i.State == StateType.Rejected);
            workerShiftDto.ReturnPrePayment = prePaymentOrders
                .Where(i => i.State == StateType.Rejected)
                .Sum(i => i.Amount);

            // The order count leaves out rejected transactions, prepayments, and the system,
            // reward and debt transaction kinds, so only ordinary orders are counted.
            workerShiftDto.CountOrders = await orderQuery.AsNoTracking().CountAsync(f =>
                f.Id > 0 && f.State != StateType.Rejected
                         && f.ModelType != OrderType.PrePayment
                         && f.ModelType != OrderType.TransactionReward
                         && f.ModelType != OrderType.TransactionCardReward
                         && f.ModelType != OrderType.TransactionSystemDiscount &&
                         f.ModelType != OrderType.TransactionSystemSurcharge
                         && f.ModelType != OrderType.TransactionSystemDebt &&
                         f.ModelType != OrderType.TransactionBonusDebt);

            // Cancelled counts every rejected transaction of any model type, including
            // prepayments.
            workerShiftDto.CountOrdersCanceled = await orderQuery.AsNoTracking()
                .CountAsync(f => f.Id > 0 && f.State == StateType.Rejected);
        }
#endif

        // Метод для обработки транзакций и сумм
#if false // another version (order-type transactions, state history, shift fields of another program); see FetchTotalIncomesAndOutcomesIfNeedAsync in ShiftQueryService.IncomesAndPayments.cs
        private async Task PopulateTransactionTotalsAsync(WorkerShiftDto workerShiftDto)
        {
            // Сначала получаем все данные и обрабатываем их в памяти
            var transactions = await _dbContext.WorkerShifts
                .Where(o => o.Id == workerShiftDto.Id)
                .Include(s => s.Transactions)
                .SelectMany(s => s.Transactions)
                .ToListAsync();

            // Обрабатываем транзакции на стороне клиента
            var totals = transactions
                .GroupBy(t => t.PaymentTransactionType)
                .Select(g => new { Type = g.Key, Sum = g.Sum(t => t.Amount) })
                .ToList();

            // Вычисляем суммы в памяти
            workerShiftDto.TotalIncomes = totals
                .Where(t => AccountTransaction.IncomeTransactionsWorkerShift.Contains(t.Type))
                .Sum(t => t.Sum);

            // Income, outcome and write-off are recomputed from the shift's transactions and
            // replace the values loaded from the shift row.
            workerShiftDto.TotalOutcomes = totals
                .Where(t => AccountTransaction.OutcomeTransactionsWorkerShift.Contains(t.Type))
                .Sum(t => t.Sum);

            workerShiftDto.WriteOff = totals
                .Where(t => t.Type == PaymentTransactionType.WriteOffProductProduction)
                .Sum(t => t.Sum);
        }
#endif

        /// <summary>
        /// isMigrated picks which link to the shift is used. When true, the filter is the
        /// WorkerShiftId column; when false, it is the polymorphic
        /// TransactionModelId/TransactionModelType pair. Canceled and disabled transactions are always excluded.
        /// </summary>
        private IQueryable<AccountTransaction> BuildShiftTransactionQuery(int shiftId, bool isMigrated)
        {
            var transactionsQuery = _dbContext.AccountTransactions
                .Where(t => t.State != TransactionState.Disabled && t.State != TransactionState.Canceled);

            return isMigrated
                ? transactionsQuery.Where(f => f.WorkerShiftId == shiftId)
                : transactionsQuery.Where(f => f.TransactionModelId == shiftId &&
                                               f.TransactionModelType == TransactionModelType.WorkerShift);
        }

        // Метод для обработки платежей
        private async Task PopulatePaymentsAsync(WorkerShiftDto workerShiftDto)
        {
            // The payment totals also carry change per payment method and storned payments, and
            // both are used below.
            var paymentRoot = await _dbContext.GetShiftPaymentTotals(workerShiftDto.Id);
            var paymentAmountAndTypes = await FetchAdditionalPaymentDataAsync(paymentRoot);

            // The list is changed in place; the returned value is the same list, so ignoring it
            // loses nothing.
            await EnsureDefaultCashPaymentAsync(paymentAmountAndTypes);

            // Вычитаем сдачу из готовых платежей
            foreach (var payment in paymentAmountAndTypes
                .Where(t => t.PaymentType == PaymentType.Cash))
            {
                if (paymentRoot.ChangePerPaymentMethod.TryGetValue(payment.PaymentMethodId, out var changeAmount))
                {
                    payment.Amount -= changeAmount;
                }
            }

            CalculateShiftTotals(workerShiftDto, paymentRoot, paymentAmountAndTypes);
        }

        // Метод для обеспечения наличия хотя бы одного платежа наличными
        private async Task<List<PaymentAmountAndType>> EnsureDefaultCashPaymentAsync(
            List<PaymentAmountAndType> payments)
        {
            // FirstAsync throws if the default cash method row is absent, which fails the whole
            // detail request.
            var defaultCash = await _dbContext.PaymentMethods
                .FirstAsync(t => t.GuidId == "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37");

            var cashPayment = payments.Find(t => t.PaymentMethodId == defaultCash.Id);

            if (cashPayment == null)
            {
                // The default cash method is added with a zero amount so the report always lists a
                // cash line.
                cashPayment = new PaymentAmountAndType(PaymentType.Cash, defaultCash.Title,
                    defaultCash.Id, 0.00m);
                payments.Add(cashPayment);
            }

            return payments;
        }

        // Метод для расчета итогов смены
        private static void CalculateShiftTotals(WorkerShiftDto workerShiftDto, ShiftPaymentRoot paymentRoot,
            IReadOnlyList<PaymentAmountAndType> payments)
        {
            // Total counts change a second time, through the ChangePerPaymentMethod sum,
            // separately from the per-method subtraction above. That earlier subtraction affects
            // only the listed amounts, not Total.
            var prePaymentReturns = paymentRoot.StornedPayments.Sum(t => t.Total);
            var totalAllPayments = paymentRoot.AllPayments.Sum(t => t.Total)
                                   + workerShiftDto.TotalIncomes;

            // Deductions are outcomes, cash left at the end, prepayment returns and change. For
            // example, with 900 payments, 100 income, 200 outcomes, 300 end cash, 50 returns and
            // 20 change, the total is 430.
            var deductions = workerShiftDto.TotalOutcomes
                             + workerShiftDto.CashAtEndOfShift
                             + prePaymentReturns
                             + paymentRoot.ChangePerPaymentMethod.Sum(t => t.Value);

            workerShiftDto.Total = totalAllPayments - deductions;
            workerShiftDto.TotalReturnedPrePayment = prePaymentReturns;
            // The payment lines are ordered by title for display.
            workerShiftDto.PaymentsAmount = payments.OrderBy(t => t.PaymentMethodTitle).ToList();
        }


#if false // another version (nullable payment-method type of another program); ShiftQueryService.IncomesAndPayments.cs FetchAdditionalPaymentDataAsync builds the list
        private async Task<List<PaymentAmountAndType>> CreatePaymentsList(ShiftPaymentRoot paymentRoot)
        {
            // Every group starts as NonCash with an empty title; the real title and type are
            // filled in only when a matching non-deleted method with a type is found.
            var paymentsList = paymentRoot.AllPayments
                .GroupBy(t => t.PaymentMethodId)
                .Select(t => new PaymentAmountAndType(PaymentType.NonCash, "",
                    t.Key, t.Sum(z => z.Total)))
                .ToList();

            var getAllPaymentsInfo = await _dbContext.PaymentMethods.Where(t => t.PaymentType != null &&
                                                                                t.IsDeleted == false)
                .Select(method => new
                {
                    Id = method.Id,
                    Title = method.Title,
                    Type = (PaymentType)method.PaymentType.Value
                })
                .ToListAsync();

            foreach (var payment in paymentsList)
            {
                var paymentMethodInfo = getAllPaymentsInfo.Find(
                    t => t.Id == payment.PaymentMethodId);
                if (paymentMethodInfo != null)
                {
                    payment.PaymentMethodTitle = paymentMethodInfo.Title;
                    payment.PaymentType = paymentMethodInfo.Type;
                }
            }

            return paymentsList;
        }
#endif

#if false // another version (order-type transactions, state history, shift fields of another program); see FetchCorrectionTransactionsIfNeedAsync in ShiftQueryService.IncomesAndPayments.cs
        private async Task PupulateCorrectionTransactions(WorkerShiftDto workerShiftDto)
        {
            var orderQuery = BuildShiftTransactionQuery(workerShiftDto.Id, false);

            // Grouping maps each kind to a key of 0 (fine), 1 (bonus) or 2 (debt). The same keys
            // are used as Ids for the fine and bonus lines appended below.
            var migratedCorrectionOrders = await orderQuery
                .Where(f => f.ModelType == OrderType.CorrectionFine ||
                            f.ModelType == OrderType.CorrectionPlus ||
                            f.ModelType == OrderType.TransactionSystemDebt)
                .Include(f => f.Transactions)
                .GroupBy(f =>
                    f.ModelType == OrderType.CorrectionFine
                        ? 0 // "Штраф"
                        : f.ModelType == OrderType.CorrectionPlus
                            ? 1 // "Бонус"
                            : f.ModelType == OrderType.TransactionSystemDebt
                                ? 2 // "Долг"
                                : 444)
                .Select(f => new WorkerShiftCorrectionTransactions
                {
                    TransactionType = f.Key == 0
                        ? "Штраф"
                        : (f.Key == 1
                            ? "Бонус"
                            : (f.Key == 2 ? "Долг" : "")),
                    Total = f.Sum(z => z.Amount),
                    Id = f.Key
                })
                .ToListAsync();

            // Fine and bonus amounts come from correction records, not from the grouped
            // transactions, and soft-deleted corrections are ignored.
            var corrections = await WorkerShiftExtentionService
                .GetCorrections(workerShiftDto.Id, _dbContext);

            var fines = corrections
                .Where(i => i.CorrectionType == CorrectionType.Fine && i.IsDeleted == false)
                .Sum(t => t.Amount);
            var plus = corrections
                .Where(i => i.CorrectionType == CorrectionType.Plus && i.IsDeleted == false)
                .Sum(t => t.Amount);

            // Only the grouped debt row is kept; the rows appended next
            // always carry the fine and bonus totals from the correction records.
            workerShiftDto.AccountTransactions = migratedCorrectionOrders
                .Where(i => i.Id == 2)
                .ToList();

            workerShiftDto.AccountTransactions.AddRange(new[]
            {
                new WorkerShiftCorrectionTransactions { Id = 0, TransactionType = "Штраф", Total = fines },
                new WorkerShiftCorrectionTransactions { Id = 1, TransactionType = "Бонус", Total = plus }
            });

            // Bonuses raise the shift total and fines lower it; this runs after
            // CalculateShiftTotals has set the total.
            workerShiftDto.Total += plus - fines;
        }
#endif

#if false // another version of the shift view (branches, split shift payments, order-type transactions of another program); the contract method is served by ShiftQueryService.DetailedShiftData.cs
        public async Task<Result<ShiftOverallResponse>> GetDetailedWorkerShiftData(int shiftId, bool generateItems,
            int currentWorkerId)
        {
            var shift = await _dbContext.WorkerShifts
                .AsNoTracking()
                .Where(t => t.Id == shiftId)
                .Include(t => t.Branch)
                .Select(t => new
                {
                    t.Id,
                    t.CashAtStartOfShift,
                    t.CashAtEndOfShift,
                    t.Closed,
                    t.Created,
                    BranchId = t.Branch.Id,
                    BranchTitle = t.Branch.Title,
                    t.CompletedOrderCount,
                    t.TotalSale,
                    t.WorkerId,
                    t.TotalActionSale,
                    t.TotalFix,
                    t.ManualRegisterCount,
                    t.TotalRegisterSale,
                    t.WorkerName,
                    t.IsClosedWithSplited
                }).FirstOrDefaultAsync();

            if (shift == null)
            {
                // A missing shift is reported with the active-shift error constant, whether or not
                // the shift is active.
                return Result<ShiftOverallResponse>.CreateFail(Constants.ActiveWorkerShiftDoesntExist, (string)null);
            }

            var queryModel = new GetDetailedWorkerShiftByIdQueryModel()
            {
                BranchId = shift.BranchId,
                ShiftCash = shift.CashAtStartOfShift,
                ShiftCashAtEnd = shift.CashAtEndOfShift,
                ShiftClosed = shift.Closed,
                ShiftCreated = shift.Created,
                BranchTitle = shift.BranchTitle,
                ShiftCompletedOrderCount = shift.CompletedOrderCount,
                ShiftId = shift.Id,
                ShiftTotalSale = shift.TotalSale,
                ShiftUserId = shift.WorkerId,
                TotalActionSale = shift.TotalActionSale,
                TotalFix = shift.TotalFix,
                ManualRegisterCount = shift.ManualRegisterCount,
                TotalRegisterSale = shift.TotalRegisterSale,
                WorkerName = shift.WorkerName,
                SplitShiftPaymentModel = new SplitShiftPaymentModel()
            };

            // For a shift closed with splitting, the payment rows are read from tables saved at
            // split time, because the split results would otherwise not be kept.
            if (shift.IsClosedWithSplited)
            {
                //Следующие манипуляции с платежными методами созданы из за того что при закрытии смен разделением на несколько взаимные расчеты не запоминались и всегда были одни и те же.

                var splittedShiftPayments = _dbContext.SplittedShiftPayments
                    .Where(t => t.ShiftId == shiftId).ToList();
                OrderPayLinkInfo finalPayment = null;
                if (splittedShiftPayments.Count > 0)
                {
                    // The final payment is always inserted first in the list. FirstOrDefault
                    // returning null here would throw when the payment is read.
                    var finalMethod = _dbContext.SplittedShiftFinalPayments
                        .Where(t => t.ShiftId == shiftId)
                        .Include(t => t.SplittedShiftPayment)
                        .FirstOrDefault();
                    finalPayment = new OrderPayLinkInfo()
                    {
                        Id = Guid.NewGuid(),
                        OrderId = 0,
                        PaymentMethodId = finalMethod.SplittedShiftPayment.PaymentMethodId,
                        Sum = finalMethod.SplittedShiftPayment.PaymentAmount,
                        OrderNum = "Итоговый расход",
                        PaymentMethod = finalMethod.SplittedShiftPayment.PaymentTitle
                    };
                    queryModel.SplitShiftPaymentModel.SplitPayments.Add(finalPayment);
                }

                // Each distribution row gets a fresh Guid and OrderId 0 because these rows are not
                // tied to an order.
                foreach (var item in splittedShiftPayments)
                {
                    var info = new OrderPayLinkInfo()
                    {
                        Id = Guid.NewGuid(),
                        OrderId = 0,
                        PaymentMethodId = item.PaymentMethodId,
                        Sum = item.PaymentAmount,
                        OrderNum = "Распределение смен",
                        PaymentMethod = item.PaymentTitle
                    };
                    queryModel.SplitShiftPaymentModel.SplitPayments.Add(info);
                }
            }

            var result = new ShiftOverallResponse()
            {
                ShiftInfo = queryModel
            };

            if (generateItems)
            {
                result.Consumed = await GenerateConsumedProductsByShiftId(queryModel.ShiftId);
                result.Canceled = await GenerateRemovedAndCanceledOrderItemsWorkerShift(queryModel.ShiftId);

                // The cancel amount is computed twice; only the second result is stored.
                await GetTotalCancelAmount(shiftId);

                result.CancelationsAmount = await GetTotalCancelAmount(shiftId);

                // This query filters on WorkerShiftId and excludes rejected transactions, unlike
                // BuildShiftTransactionQuery.
                var query = _dbContext.AccountTransactions
                    .AsNoTracking()
                    .Where(f => f.WorkerShiftId == queryModel.ShiftId &&
                                f.State != StateType.Rejected &&
                                f.TransactionModelType == TransactionModelType.WorkerShift);
                var prePaymentOrders = await query
                    .Where(f => f.ModelType == OrderType.PrePayment)
                    .ToListAsync();

                var prepaymentOrderIds = prePaymentOrders.Select(t => t.TransactionModelId).ToList();
                queryModel.BeginCountOrdersPrePayment = prePaymentOrders.Count;

                // Returned prepayments are counted as orders cancelled after payment; the count is
                // skipped when there are no prepayment ids.
                queryModel.BeginCountReturnedOrdersPrePayment = prepaymentOrderIds.Count == 0
                    ? 0
                    : _dbContext.Orders.Count(f => prepaymentOrderIds.Contains(f.Id) &&
                                                   f.PaymentStatus == OrderPaymentStatus.CanceledAfterPayment);
                // The returned prepayment amount is always reported as zero in this view.
                queryModel.ReturnPrePayment = 0;

                queryModel.CountOrders = query.Count(f => f.Id > 0
                                                                   && f.ModelType != OrderType.PrePayment
                                                                   && f.ModelType != OrderType.TransactionReward
                                                                   && f.ModelType != OrderType.TransactionCardReward
                                                                   && f.ModelType != OrderType.TransactionBonusDebt
                                                                   && f.ModelType !=
                                                                   OrderType.TransactionSystemSurcharge
                                                                   && f.ModelType != OrderType.TransactionSystemDebt);
                result.OrderedProduct = await GetShiftServiceItems(shiftId);
            }

            result.WorkerShiftPaymentMethods = await GetWorkerShiftPaymentMethods(shiftId);
            return Result<ShiftOverallResponse>.CreateSuccess(result);
        }
#endif

#if false // another version, see above; ShiftQueryService.DetailedShiftData.cs has GetShiftServiceItems
        private async Task<IEnumerable<ShiftServiceItemDto>> GetShiftServiceItems(int shiftId)
        {
            var allItems = new List<ShiftServiceItemDto>();

            allItems.AddRange(await GetOrderItemsGrouped(shiftId));
            allItems.AddRange(await GetWorkerShiftPayments(shiftId));
            allItems.AddRange(await GetWorkerShiftOutcomes(shiftId));
            allItems.AddRange(await GetCashes(shiftId));
            // Entries with the final shift cash id are dropped, and the rest are merged into one
            // timeline ordered by transaction date.
            allItems = allItems.Where(i => i.Id != Constants.FinalShiftCash).OrderBy(i => i.TransactionDate).ToList();

            return allItems;
        }
#endif

        public async Task<List<ActiveShiftDto>> GetAllActiveWorkerShifts()
        {
            // A shift counts as open while Closed still holds DateTime.MinValue. Shifts of deleted
            // workers are left out.
            var shifts = await _dbContext.WorkerShifts.AsNoTracking()
                .Where(x => !x.Worker.IsDeleted && x.Closed == DateTime.MinValue)
                .Select(x => new ActiveShiftDto
                {
                    CreatedAt = x.Created,
                    Id = x.Id,
                    WorkerId = x.WorkerId,
                }).ToListAsync();
            return shifts;
        }

        public async Task<Result<ActiveShiftDto>> GetAppropriateShift(int workerId)
        {
            WorkerShift shift;
            var applicationSettingEntity = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            // With per-user cash boxes the worker's own shift is used; otherwise the latest open
            // shift of any worker is returned. FirstOrDefaultAsync returns null when no settings
            // row exists, and reading the cashbox type then throws.
            if (applicationSettingEntity.ApplicationCashboxType == ApplicationCashboxType.UsersCashBox)
            {
                shift = await _dbContext.GetWorkerActiveShift(workerId);
            }
            else
            {
                shift = await _dbContext.WorkerShifts.AsNoTracking()
                    .OrderByDescending(x => x.Id).FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue);
            }

            if (shift == null)
            {
                return Result<ActiveShiftDto>.CreateFail(Constants.ActiveShiftDoesntExist, (string)null);
            }

            return Result<ActiveShiftDto>.CreateSuccess(new ActiveShiftDto()
            {
                CreatedAt = shift.Created,
                Id = shift.Id,
                WorkerId = shift.WorkerId,
                ClosedAt = shift.Closed
            });
        }


#if false // another version (order-type transactions, state history, shift fields of another program); ShiftQueryService.ServiceAndRemovedItems.cs holds it
        private async Task<IEnumerable<CategoryMin>> GenerateRemovedAndCanceledOrderItemsWorkerShift(int shiftId)
        {
            var groupedTransactions = await _dbContext
                .AccountTransactions
                .Where(f => f.WorkerShiftId == shiftId)
                .Include(at => at.TransactionModelOrder)
                .Include(at => at.TransactionModelOrder.Table)
                .Include(at => at.Transactions)
                .Include(at => at.TransactionModelOrder.Order)
                .ThenInclude(o => o.OrderItems)
                .Where(t =>
                    (t.State == StateType.Rejected && t.ModelType == OrderType.Order &&
                     t.PaymentStatus != OrderPaymentStatus.None) ||
                    (t.ModelType == OrderType.Order && t.PaymentStatus == OrderPaymentStatus.CanceledCourierRePayment))
                .GroupBy(at => new
                {
                    at.TransactionModelId,
                    at.PaymentTransactionType
                })
                .Select(g => new
                {
                    g.Key.TransactionModelId,
                    g.Key.PaymentTransactionType,
                }).ToListAsync();

            // Only groups with the order income payment type supply order ids for item lookup;
            // every group is still joined into the result below.
            var ids = groupedTransactions
                .Where(g => g.PaymentTransactionType == PaymentTransactionType.OrderIncome)
                .Select(g => g.TransactionModelId).ToList();
            // Items are keyed by their parent item id when they have one, so modifiers fall under
            // their parent.
            var orderItems = await _dbContext.OrderItems.AsNoTracking().Where(f =>
                    ids.Contains(f.OrderId))
                .Select(t => new
                {
                    t.OrderId,
                    Item = new ProductMin()
                    {
                        Quantity = t.Quantity,
                        Sum = t.Amount,
                        Title = t.Title,
                        ProductId = t.ParentItemId == null ? t.Id : t.ParentItemId.Value
                    }
                }).ToListAsync();

            //загружаем атрибуты айтемов
            var orderItemsAttributes = await _dbContext.OrderItemAttributes
                .AsNoTracking()
                .Where(f => ids.Contains(f.OrderItem.OrderId))
                .GroupBy(s => new
                {
                    s.OrderItemId,
                    s.OrderItem.OrderId,
                    ParentProductId = s.OrderItem.ParentItemId ?? s.OrderItemId
                })
                .Select(g => new
                {
                    g.Key.OrderId,
                    Item = new ProductMin
                    {
                        Title = g.First().OrderItem.StockBalanceNomenclature.Title ?? "N/A",
                        ProductId = g.Key.ParentProductId, // Используем родительский ID при наличии
                        Sum = g.Sum(x => x.Amount),
                        Quantity = g.Sum(s => s.Quantity)
                    }
                })
                .ToListAsync();


            // The join runs in memory over the materialized groups, and items are matched by
            // their order id against the order id of the group.
            var result = groupedTransactions.Join(
                    _dbContext.Orders.AsNoTracking().Select(o =>
                        new CategoryMin()
                        {
                            Number = o.Title,
                            Category = o.Title,
                            Id = o.Id
                        }),
                    g => g.TransactionModelId,
                    o => o.Id,
                    (g, o) => new CategoryMin()
                        {
                            Category = o.Number,
                            Title = g.PaymentTransactionType == PaymentTransactionType.CanceledOrderTotalAmount
                                ? Constants.OrderCancelation
                                : Constants.OrderRemoveFomCheckTitle,
                            Total = orderItems
                                .Concat(orderItemsAttributes) // Объединяем позиции и атрибуты
                                .Where(i => i.OrderId == g.TransactionModelId)
                                .Sum(i => i.Item.Sum),
                            Products = orderItems.Concat(orderItemsAttributes)
                                .Where(i => i.OrderId == g.TransactionModelId)
                                .Select(i => i.Item)
                        }
                )
                .ToList();

            return result;
        }
#endif

#if false // another version (order-type transactions, state history, shift fields of another program); ShiftQueryService.CancelAmount.cs holds it
        /// <summary>
        /// Rejected order amounts are negated and added to the amounts of non-rejected paged-out
        /// orders. Prepayments and deleted rows are excluded from both sums.
        /// </summary>
        private async Task<decimal> GetTotalCancelAmount(int shiftId)
        {
            var query = _dbContext.AccountTransactions.Where(f => f.WorkerShiftId == shiftId);
            var cancel = await query.Where(f => f.State == StateType.Rejected && f.ModelType != OrderType.PrePayment
                                                && f.TransactionModelType == TransactionModelType.Order &&
                                                f.IsDeleted == false)
                .Select(t => -t.Amount)
                .SumAsync();
            var cancelPayment = await query.Where(f =>
                    f.State != StateType.Rejected && f.ModelType != OrderType.PrePayment
                                                  && f.TransactionModelType == TransactionModelType.Order &&
                                                  f.ModelType == OrderType.PagedOut
                                                  && f.IsDeleted == false)
                .Select(t => t.Amount)
                .SumAsync();
            return cancel + cancelPayment;
        }
#endif

#if false // another version (order-type transactions, state history, shift fields of another program); rebuilt below on this program's orders
        private async Task<IEnumerable<CategoryMin>> GenerateConsumedProductsByShiftId(int shiftId)
        {
            // Only orders whose transaction history reached the Closed state count as consumed.
            var ordersIds = await _dbContext.AccountTransactions
                .Where(f => f.TransactionModelType == TransactionModelType.Order)
                .Where(f => f.WorkerShiftId == shiftId && f.State != StateType.Rejected)
                .Where(f => f.ModelType == OrderType.Order &&
                            (f.PaymentTransactionType == PaymentTransactionType.OrderTransactionTotalAmount ||
                             f.PaymentTransactionType == PaymentTransactionType.OrderRepeatTransactionTotalAmount))
                .Where(f => f.IsDeleted == false && f.AccountStateHistories.Any(ash => ash.State == StateType.Closed))
                .Select(f => new
                {
                    OrderId = f.TransactionModelId,
                })
                .ToListAsync();

            // An ingredient transaction counts only if it contributes to the shift result. Its sum
            // is negated, so contributions come out positive.
            var paymentRoot = await _dbContext.AccountTransactions
                .Where(f => f.State != StateType.Rejected && f.State != StateType.Invalid &&
                            f.TransactionModelType == TransactionModelType.Ingredient &&
                            f.ModelType == OrderType.Order)
                .Include(f => f.Transactions)
                .Where(f => f.Transactions.Any(s => s.PaymentTransactionType ==
                                                    PaymentTransactionType.SystemContributesWorkerShiftResult))
                .Where(g => ordersIds.Select(i => i.OrderId).Contains(g.TransactionModelId))
                .GroupBy(f => f.TransactionModelId)
                .Select(t => new
                {
                    OrderNumber = t.First().TransactionModelOrder.Number,
                    TotalContribution = t.Sum(f => f.Amount) * -1
                })
                .ToListAsync();


            var orders = await _dbContext.Orders.AsNoTracking().Where(o => ordersIds.Select(i => i.OrderId).Contains(o.Id))
                .Select(t =>
                    new CategoryMin()
                    {
                        Category = t.Title,
                        Number = t.Number,

                        Total = paymentRoot.Where(i => i.OrderNumber == t.Number).Select(i => i.TotalContribution)
                            .FirstOrDefault(),
                    }).ToListAsync();
            var orderItems = await _dbContext.OrderItems.AsNoTracking().Where(f =>
                    ordersIds.Select(i => i.OrderId).Contains(f.OrderId))
                .Select(i => new
                {
                    Category = i.Order.Title,
                    i.Quantity,
                    i.IsValid,
                    i.CancelQuantity,
                    i.CookingPrice,
                    i.WriteOffPrice,
                    i.Title,
                    ProductId = i.ParentItemId == null ? i.Id : i.ParentItemId.Value
                }).ToListAsync();

            // Invalid items count as zero. The cost uses the write-off price when it is set and
            // non-zero, otherwise the cooking price. For example, 3 ordered and 1 cancelled at a
            // write-off price of 40 gives 80.
            var orderItemsSecond = orderItems.Select(t => new ProductMin()
            {
                Quantity = t.IsValid ? (t.Quantity - t.CancelQuantity) : 0,
                Category = t.Category,
                Title = t.Title,
                Sum = t.IsValid ? (t.Quantity - t.CancelQuantity) *
                    (t.WriteOffPrice != null && t.WriteOffPrice != 0
                        ? t.WriteOffPrice.Value
                        : t.CookingPrice) : 0,
                ProductId = t.ProductId
            }).ToList();

            // получаем аттрибуты
            var orderItemsAttributes = await _dbContext.OrderItemAttributes
                .AsNoTracking()
                .Include(s => s.OrderItem)
                .Where(f => ordersIds.Select(i => i.OrderId).Contains(f.OrderItem.OrderId))
                .GroupBy(s => new
                {
                    s.OrderItem.OrderId,
                    s.OrderItem.BranchId,
                    s.OrderItem.StockBalanceNomenclature.Title,
                    IsValid = s.OrderItem.Order.State == StateType.Rejected ? false : true,
                    CookingPrice = (decimal?)s.OrderItem.CookingPrice ?? (decimal?)0,
                    s.OrderItem.Id,
                    s.OrderItem.WriteOffPrice,
                    Category = s.OrderItem.Order.Title
                })
                .Select(g => new
                {
                    g.Key.Title,
                    Quantity = g.Sum(x => x.Quantity),
                    Sum = g.Sum(x => x.Amount),
                    g.Key.IsValid,
                    g.Key.WriteOffPrice,
                    g.Key.CookingPrice,
                    g.Key.Category
                })
                .ToListAsync();
            // Attribute rows have no ProductId, so they share the default value when grouped.
            var orderItemAttributesSecond = orderItemsAttributes.Select(t => new ProductMin()
            {
                Quantity = (t.IsValid ? t.Quantity : 0),
                Sum = (t.IsValid ? t.Sum : 0),
                Category = t.Category,
                Title = t.Title
            }).ToList();

            // Zero-quantity lines are dropped, and the rest are grouped by title, category and
            // product id.
            var items = orderItemsSecond
                .Concat(orderItemAttributesSecond)
                .Where(t => t.Quantity > 0)
                .Where(i => orderItemsSecond.Select(i => i.ProductId).Concat(orderItemAttributesSecond
                    .Select(i => i.ProductId)).Contains(i.ProductId))
                .GroupBy(t => new { t.Title, t.Category, t.ProductId })
                .Select(f => new ProductMin()
                {
                    Category = f.Key.Category,
                    Title = f.Key.Title,
                    Sum = f.Sum(s => s.Sum),
                    Quantity = f.Sum(s => s.Quantity),
                    ProductId = f.Key.ProductId
                })
                .ToList();

            // Orders and items are matched by the order title held in Category, so orders with the
            // same title share lines. Each joined pair yields one result per item.
            return orders.Join(items, o => o.Category,
                    i => i.Category,
                    (o, i) => new { Order = o, Item = i })
                .Select(g => new CategoryMin()
                {
                    Category = g.Order.Category,
                    Number = g.Order.Number,
                    Products = items.Where(t => t.Category == g.Order.Category).ToList()
                        .Where(t => t.ProductId == g.Item.ProductId),
                    Title = Constants.OrderFormingReportTitle,
                    Total = items.Where(t => t.Category == g.Order.Category).ToList()
                        .Where(t => t.ProductId == g.Item.ProductId).Sum(f => f.Sum)
                });
        }
#endif
        private async Task<IEnumerable<CategoryMin>> GenerateConsumedProductsByShiftId(int shiftId)
        {
            // Items of the shift's paid orders, grouped by category and then by product.
            var items = await _dbContext.OrderItems
                .OnlyPayed()
                .Where(x => x.Order.WorkerShiftId == shiftId)
                .Select(x => new
                {
                    x.Count,
                    x.Price,
                    x.Total,
                    x.ProductId,
                    x.Product.Title,
                    CategoryTitle = x.Product.ProductCategory.Title,
                    x.Product.ProductCategoryId
                }).ToListAsync();

            return items.GroupBy(x => x.ProductCategoryId).Select(c => new CategoryMin
            {
                Title = c.First().CategoryTitle,
                Total = c.Sum(x => x.Total),
                Products = c.GroupBy(x => x.ProductId).Select(p => new ProductMin
                {
                    Title = p.First().Title,
                    Count = p.Sum(x => x.Count),
                    Price = p.First().Price,
                    Total = p.Sum(x => x.Total)
                }).ToList()
            }).ToList();
        }


        /// <summary>
        /// Sorting by sum uses Total. An unknown sort type falls back to ordering by name.
        /// </summary>
        private IEnumerable<ProductMin> OrderWorkerShiftOrderItems(IEnumerable<ProductMin> productMins,
            WorkerShiftPrintItemSortType workerShiftPrintItemSortType)
        {
            return workerShiftPrintItemSortType switch
            {
                WorkerShiftPrintItemSortType.NameAsc => productMins.OrderBy(t => t.Title),
                WorkerShiftPrintItemSortType.NameDesc => productMins.OrderByDescending(t => t.Title),
                WorkerShiftPrintItemSortType.SumAsc => productMins.OrderBy(t => t.Total),
                WorkerShiftPrintItemSortType.SumDesc => productMins.OrderByDescending(t => t.Total),
                _ => productMins.OrderBy(t => t.Title),
            };
        }
    }
}
