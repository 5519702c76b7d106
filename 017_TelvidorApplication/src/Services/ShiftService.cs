/*
 * Opens and closes worker shifts at a cash terminal and, on closing, books the shift's money into
 * account transactions. OpenWorkerShift checks the terminal and any open shifts, saves the new
 * shift, and then saves a pending opening-cash transaction that needs the shift's generated id.
 * CompleteWorkerShift validates through ValidateCompletingWorkerShift and then works inside one
 * database transaction: it accepts the shift's cashbox transactions and adds one transaction per
 * order payment, debt payment, prepayment, refund and return. It then applies worker percentages,
 * totals the amounts per payment type and adds shift-closing transactions before a single save.
 * Both operations share one static semaphore, so only one open or close runs at a time in the
 * process.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Extensions;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared = TelviDor.Shared;

namespace Telvidor.Application.Services
{
    public partial class ShiftService : IShiftService
    {
        /// <summary>
        /// All helpers add or change entities on this context without saving; CompleteWorkerShift's
        /// single SaveChangesAsync writes them together.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly IAccountBalanceService _accountBalanceService;
        private readonly IResetService _resetService;
        private readonly IShiftQueryService _shiftQueryService;
        private readonly ILogger<ShiftService> _logger;
        /// <summary>
        /// Static with a count of one, so every instance shares it and only one open or close runs
        /// at a time in the process; each WaitAsync is paired with a Release in a finally block.
        /// </summary>
        private static SemaphoreSlim _semaphor = new SemaphoreSlim(1);

        public ShiftService(TelviDorDbContext dbContext,
            IAccountBalanceService accountBalanceService,
            IResetService resetService,
            IShiftQueryService shiftQueryService,
            ILogger<ShiftService> logger)
        {
            _dbContext = dbContext;
            _accountBalanceService = accountBalanceService;
            _resetService = resetService;
            _shiftQueryService = shiftQueryService;
            _logger = logger;
        }
        /// <summary>
        /// Returns a failed result instead of throwing: a missing terminal, an open shift and any
        /// exception each map to an error code. The shift is saved before the opening transaction
        /// because that transaction needs the generated shift id.
        /// </summary>
        public async Task<Result<ActiveShiftDto>> OpenWorkerShift(int workerId, string terminalToken, decimal amountInCash)
        {
            await _semaphor.WaitAsync();
            try
            {
                // Only the cashbox type is read; with no settings row it is the enum's default
                // value.
                var appType = await _dbContext.ApplicationSetting.Select(t => t.ApplicationCashboxType).FirstOrDefaultAsync().ConfigureAwait(false);


                var terminal = await _dbContext.Terminals.FirstOrDefaultAsync(f => f.Token == terminalToken);

                if (terminal is null)
                {
                    return Result<ActiveShiftDto>.CreateFail(Shared.Constants.TerminalNotFound);
                }

                // With several cash boxes, any open shift of a worker who is not deleted blocks
                // the new one, not only this worker's; a shift counts as open while Closed still
                // holds DateTime.MinValue.
                if (appType == ApplicationCashboxType.Multiple)
                {
                    if (await _dbContext.WorkerShifts.AnyAsync(x => x.Closed == DateTime.MinValue && !x.Worker.IsDeleted).ConfigureAwait(false))
                    {
                        return Result<ActiveShiftDto>.CreateFail(Shared.Constants.CannotCreateNewShiftPreviousOneIsOpened);
                    }
                }

                // This check applies to every cashbox type, so a worker never gets a second open
                // shift.
                if (await _dbContext.GetWorkerActiveShift(workerId) is not null)
                {
                    return Result<ActiveShiftDto>.CreateFail(Shared.Constants.CannotCreateNewShiftPreviousOneIsOpened);
                }

                // IsMigrated is set at once, so closing skips SetWorkerShiftIdToTransactions for
                // this shift, whose opening transaction already carries WorkerShiftId.
                var shift = new WorkerShift()
                {
                    Created = DateTime.Now,
                    WorkerId = workerId,
                    TerminalId = terminal.Id,
                    CashAtStartOfShift = amountInCash,
                    IsMigrated = true
                };

                // The terminal was loaded with tracking, so its balance, reset to the counted
                // starting cash, is written by the same SaveChangesAsync as the shift.
                terminal.Balance = amountInCash;

                _dbContext.WorkerShifts.Add(shift);

                await _dbContext.SaveChangesAsync().ConfigureAwait(false);

                // Runs only after the first save, when shift.Id holds the database-generated key.
                await CreateOpenShiftTransaction(workerId, amountInCash, shift.Id);

                return Result<ActiveShiftDto>.CreateSuccess(shift.Map());
            }
            catch (Exception gg)
            {
                _logger.LogError(gg, "Что то пошло не так при попытке открыть смену");

                return Result<ActiveShiftDto>.CreateFail(Shared.Constants.SomethingWentWrong);
            }
            finally
            {
                _semaphor.Release();
            }


        }

        /// <summary>
        /// Records the starting cash as a Pending WorkerShift transaction on the main cash account,
        /// linked to the shift both as model and through WorkerShiftId, and saves it at once.
        /// Closing later turns it Accepted with the shift's other transactions. Its type is not
        /// Income, Outgo or Encashment, so it adds nothing to the closing sums; the starting cash
        /// enters TotalCash through CashAtStartOfShift instead.
        /// </summary>
        private async Task<AccountTransaction> CreateOpenShiftTransaction(int workerId, decimal amountInCash, int shiftId)
        {
            var openShiftTransaction = await _dbContext.GetOpeningShiftTransactionCategory();

            var mainAccount = await _dbContext.GetMainCashAccount();

            var transaction = new AccountTransaction
            {
                Amount = amountInCash,
                CreatedAt = DateTime.Now,
                PaymentTransactionCategoryItemId = openShiftTransaction.Id,
                State = TransactionState.Pending,
                TransactionDate = DateTime.Now,
                TransactionType = PaymentTransactionType.WorkerShift,
                WorkerId = workerId,
                TransactionModelType = TransactionModelType.WorkerShift,
                TransactionModelId = shiftId,
                WorkerShiftId = shiftId,
                AccountId = mainAccount.Id
            };

            _dbContext.AccountTransactions.Add(transaction);

            await _dbContext.SaveChangesAsync();

            return transaction;
        }

        /// <summary>
        /// The checks run in order: terminal, open orders, the shift found by the query service,
        /// already closed, then terminal mismatch. On success it returns the WorkerShift loaded
        /// with FindAsync, which is tracked, so CompleteWorkerShift's edits to it are saved.
        /// </summary>
        public async Task<Result<WorkerShift>> ValidateCompletingWorkerShift(int workerId, string terminalToken)
        {
            var setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            // Read without tracking because only its Id is compared.
            var terminal = await _dbContext.Terminals.AsNoTracking().FirstOrDefaultAsync(f => f.Token == terminalToken);

            if (terminal is null)
            {
                return Result<WorkerShift>.CreateFail(Shared.Constants.TerminalNotFound);
            }
            if (!setting.CanCloseShiftIfAnyOrderOpenState)
            {
                // Counts orders still open (Closed equal to DateTime.MinValue) that have no table
                // or whose table is not deleted; orders on deleted tables do not block closing.
                if (await _dbContext.Orders.Where(x => x.Closed == DateTime.MinValue)
                    .Where(x => x.TableModelId == null || !x.TableModel.IsDeleted).CountAsync() > 0)
                {
                    return Result<WorkerShift>.CreateFail(Shared.Constants.ThereAreOpenedOrdersAndShiftCouldntBeClosed);
                }
            }
            // The query service decides which shift the worker closes; its error code is passed on
            // unchanged.
            var shift = await _shiftQueryService.GetAppropriateShift(workerId);
            if (!shift.IsSuccess)
            {
                return Result<WorkerShift>.CreateFail(shift.ErrorCode);
            }
            var workerShift = await _dbContext.WorkerShifts.FindAsync(shift.Value.Id);
            if (workerShift.Closed != DateTime.MinValue)
            {
                return Result<WorkerShift>.CreateFail(Shared.Constants.CannotCloseShiftItHasBeenAlreadyClosed);
            }

            // A mismatch fails only with a single cash box, and the message gets the short display
            // name of the terminal that opened the shift. Shifts without a terminal skip this
            // check.
            if (workerShift.TerminalId.HasValue)
            {
                if (workerShift.TerminalId.Value != terminal.Id
                    && setting.ApplicationCashboxType == ApplicationCashboxType.Single)
                {
                    var t = await _dbContext.Terminals.FirstOrDefaultAsync(t => t.Id == workerShift.TerminalId);

                    return Result<WorkerShift>.CreateFail(Shared.Constants.TerminalIdsAreDifferent, t.DisplayShortName);
                }
            }

            return Result<WorkerShift>.CreateSuccess(workerShift);
        }

        /// <summary>
        /// Any exception, including one inside the database transaction block, is logged and
        /// returned as SomethingWentWrong. Leaving the using block without CommitAsync disposes the
        /// transaction, which rolls it back.
        /// </summary>
        public async Task<Result<WorkerShift>> CompleteWorkerShift(int workerId, string terminalToken, decimal amountInCash, string comment)
        {
            await _semaphor.WaitAsync().ConfigureAwait(false);

            try
            {
                var setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
                var res = await ValidateCompletingWorkerShift(workerId, terminalToken);

                if (!res.IsSuccess)
                {
                    return Result<WorkerShift>.CreateFail(res.ErrorCode, res.Message);
                }

                var workerShift = res.Value;

                // The shift is changed before the database transaction starts, but these tracked
                // values are written only by the SaveChangesAsync inside it.
                workerShift.SyncId ??= Guid.NewGuid();
                workerShift.Closed = DateTime.Now;
                workerShift.WorkerClosedId = workerId;

                using (var transaction = await _dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
                {
                    // Linking must come before MakeCashboxTransactionsAccepted, whose query
                    // selects transactions by WorkerShiftId.
                    if (!workerShift.IsMigrated)
                    {
                        workerShift.IsMigrated = true;
                        await SetWorkerShiftIdToTransactions(workerShift.Id);
                    }

                    // These queries read only saved rows, so the transactions that
                    // CreatePaymentTransactions and CreateShiftClosingTransactions add in this
                    // call never appear in the list accepted and summed here.
                    var transactionsPayment = await MakeCashboxTransactionsAccepted(workerShift.Id);
                    var payments = await CreatePaymentTransactions(workerShift);

                    await HandleWorkerPercent(workerShift.Id);

                    // Each list already holds one entry per payment type; merging them yields one
                    // amount per type. For example, Cash 2500 from orders plus Cash -300 from an
                    // outgo gives Cash 2200.
                    var paymentDuringShifts = transactionsPayment.Concat(payments).GroupBy(t => t.PaymentType).Select(t => new PaymentDuringShift(
                        t.Sum(f => f.Amount),
                        t.Key
                    )).ToList();

                    // TotalCash also adds CashAtStartOfShift: with 500 at start and Cash 2200 it
                    // becomes 2700.
                    CalculateShiftTotals(workerShift, paymentDuringShifts);
                    // The cash the cashier counted is kept with its difference from the cash total,
                    // the sign in ShiftDifferenceType and the amount non-negative.
                    workerShift.CashAtEndOfShift = amountInCash;
                    workerShift.Difference = Math.Abs(amountInCash - workerShift.TotalCash);
                    // With TotalCash 2700 and 2650 counted, Difference is 50 and the type is
                    // Minus; with 2750 counted, Difference is 50 and the type is Plus.
                    workerShift.ShiftDifferenceType = amountInCash == workerShift.TotalCash ? ShiftDifferenceType.None
                        : amountInCash > workerShift.TotalCash ? ShiftDifferenceType.Plus : ShiftDifferenceType.Minus;

                    // Only adds the closing transactions; the next SaveChangesAsync writes them
                    // with every other change of this call, and balances are recalculated after
                    // that save and before the commit.
                    await CreateShiftClosingTransactions(paymentDuringShifts, workerShift.Id, workerId);
                    await _dbContext.SaveChangesAsync().ConfigureAwait(false);
                    await _accountBalanceService.RecalculateAccountBalances();
                    await transaction.CommitAsync();
                }

                #region Обнуление счетчиков
                // Counter and stop-list resets run after the commit, outside the database
                // transaction, and only with several cash boxes and the matching setting.
                if (setting.ApplicationCashboxType == ApplicationCashboxType.Multiple)
                {
                    if (setting.ResetOrderNumbersWhenShiftClosed)
                    {
                        await _resetService.ResetAllOrderNumberGenerators();
                    }
                    if (setting.ClearStopListWhenShiftClosed)
                    {
                        await _resetService.ClearStopList();
                    }
                }
                #endregion
                return Result<WorkerShift>.CreateSuccess(workerShift);
            }
            catch (Exception gg)
            {
                _logger.LogError(gg, "Что то пошло не так при попытке закрыть смену");

                return Result<WorkerShift>.CreateFail(Shared.Constants.SomethingWentWrong);
            }
            finally
            {
                _semaphor.Release();
            }
        }

        /// <summary>
        /// Marks every non-canceled transaction already linked to the shift as Accepted, including
        /// the opening one, and returns their cash and card sums; the caller saves the new states.
        /// </summary>
        private async Task<IEnumerable<PaymentDuringShift>> MakeCashboxTransactionsAccepted(int workerShiftId)
        {
            var transactions = await _dbContext.AccountTransactions
                 .Include(t => t.Account)
                 .Where(t => t.WorkerShiftId == workerShiftId)
                 .Where(t => t.State != TransactionState.Canceled).ToListAsync().ConfigureAwait(false);

            foreach (var item in transactions)
            {
                item.State = TransactionState.Accepted;
            }
            // Income counts as money coming in; collection (encashment) is money leaving the
            // cash box and is counted below, as the shift view counts it. Accounts are grouped by
            // type, and any account that is not cash is reported as card.
            var account1 = transactions
                  .Where(t => t.TransactionType == PaymentTransactionType.Income)
                  .GroupBy(t => t.Account.Type)
                .Select(t => new PaymentDuringShift(t.Sum(f => f.Amount), t.Key == AccountType.Cash ? PaymentType.Cash : PaymentType.Card)).ToList();

            var account2 = transactions
                 .Where(t => t.TransactionType == PaymentTransactionType.Outgo || t.TransactionType == PaymentTransactionType.Encashment)
                 .GroupBy(t => t.Account.Type)
                .Select(t => new PaymentDuringShift(-t.Sum(f => f.Amount), t.Key == AccountType.Cash ? PaymentType.Cash : PaymentType.Card)).ToList();

            // Several non-cash account types all map to Card, so a second grouping merges them.
            // For example, Income Cash 200 with Outgo Cash 50 and Encashment Cash 100 gives Cash
            // 50. Other transaction types are not summed.
            return account1.Concat(account2)
                .GroupBy(t => t.PaymentType).Select(t => new PaymentDuringShift(
                        t.Sum(f => f.Amount),
                        t.Key
                    ));
        }

        /// <summary>
        /// Fetches the WithOrder category once and passes its id to the five helpers; each helper
        /// adds its transactions to the context without saving and returns one sum per payment
        /// type.
        /// </summary>
        private async Task<IEnumerable<PaymentDuringShift>> CreatePaymentTransactions(WorkerShift workerShift)
        {
            var category = await GetShiftCategory();

            var orderPayments = await CreateOrderTransactions(workerShift.Id, category.Id);
            var debtPayments = await CreateDebtPayedTransaction(workerShift.Id, category.Id);
            var prePayments = await CreatePrepaymentTransaction(workerShift.Id, category.Id);
            var refunds = await CreatePrePaymentRefundTransaction(workerShift.Id, category.Id);
            var returns = await CreateReturnOrderTransaction(workerShift.Id, category.Id);


            // Refunds and returns come back already negative, so they are added as they are.
            return orderPayments.Concat(debtPayments)
                .Concat(prePayments)
                .Concat(refunds)
                .Concat(returns)
                .GroupBy(t => t.PaymentType).Select(t => new PaymentDuringShift(
                        t.Sum(f => f.Amount),
                        t.Key
                    )).ToList();

        }

        /// <summary>
        /// Takes the closed orders of this shift that pass the OnlyPayed filter and loads all their
        /// payments. It books one transaction per payment, dated at the order's close and credited
        /// to the worker who closed it.
        /// </summary>
        private async Task<IEnumerable<PaymentDuringShift>> CreateOrderTransactions(int shiftId, int categoryId)
        {
            var ordersTouched = await _dbContext
                .Orders
                .Where(t => t.WorkerShiftId.HasValue && t.Closed != DateTime.MinValue)
                .OnlyPayed()
                .Where(t => t.WorkerShiftId == shiftId).Select(t => t.Id).ToListAsync().ConfigureAwait(false);



            // The id list goes into the query through Contains, so only payments of those orders
            // are read; Change is copied from the order onto each of its payments.
            var orders = await _dbContext
               .OrderPayments
               .Where(t => ordersTouched.Contains(t.OrderId))
               .Select(t => new OPayment
               {
                   Amount = t.PaymentAmount,
                   Type = t.PaymentMethod.Type,
                   OrderId = t.OrderId,
                   Change = t.Order.Change,
                   Closed = t.Order.Closed,
                   PaymentMethodId = t.PaymentMethodId,
                   AccountId = t.PaymentMethod.AccountId,
                   WorkerId = t.Order.WorkerCloseId
               }).ToListAsync().ConfigureAwait(false);

            // Change is taken from the first cash payment of each order only, and break prevents a
            // second deduction. For example, cash 1000 with change 150 becomes 850, while an order
            // with no cash payment keeps its full amounts.
            foreach (var t in orders.GroupBy(t => t.OrderId))
            {
                foreach (var item in t)
                {
                    if (item.Type == PaymentType.Cash)
                    {
                        item.Amount -= item.Change;
                        break;
                    }
                }
            }

            foreach (var t in orders)
            {
                var pm = AccountTransaction.CreateOrderTransaction(
                        t.Amount, t.Closed, categoryId, t.WorkerId, t.AccountId, t.OrderId, shiftId);
                _dbContext.AccountTransactions.Add(pm);
            }

            // Sums are taken after the change deduction and grouped by the payment method's type.
            return orders.GroupBy(t => t.Type).Select(t => new PaymentDuringShift(
                        t.Sum(f => f.Amount),
                        t.Key
                    )); ;
        }

        /// <summary>
        /// Books each debt payment made in this shift on its payment method's account, dated at its
        /// creation; the returned sums are positive.
        /// </summary>
        private async Task<IEnumerable<PaymentDuringShift>> CreateDebtPayedTransaction(int shiftId, int categoryId)
        {
            var debtPayments = await _dbContext.PayedOrderDebts.Where(t => t.WorkerShiftId == shiftId).Include(t => t.PaymentMethod).ToListAsync().ConfigureAwait(false);

            foreach (var t in debtPayments)
            {
                var pm = AccountTransaction.CreateDebtPaymentTransaction(t.Amount, t.Created, categoryId, t.WorkerId, t.PaymentMethod.AccountId, t.Id, shiftId);
                _dbContext.AccountTransactions.Add(pm);
            }

            return debtPayments.GroupBy(t => t.PaymentMethod.Type).Select(t => new PaymentDuringShift(
                        t.Sum(f => f.Amount),
                        t.Key
                    ));
        }

        /// <summary>
        /// Prepayments taken in this shift count unless Deleted, so a Canceled one is still counted
        /// here. If it is canceled in the same shift, the refund helper subtracts it again: 500
        /// taken and canceled nets to 0.
        /// </summary>
        private async Task<IEnumerable<PaymentDuringShift>> CreatePrepaymentTransaction(int shiftId, int categoryId)
        {
            var prePayments = await _dbContext.PrePayments
                .Where(t => t.WorkerShiftId == shiftId).Where(t => t.State != PrePaymentState.Deleted).Include(t => t.PaymentMethod).ToListAsync().ConfigureAwait(false);

            foreach (var t in prePayments)
            {
                var pm = AccountTransaction.CreatePreorderPrepaymentTransaction(t.PaymentAmount, t.CreatedAt, categoryId, t.WorkerId, t.PaymentMethod.AccountId, t.Id, shiftId);
                _dbContext.AccountTransactions.Add(pm);
            }

            return prePayments.GroupBy(t => t.PaymentMethod.Type).Select(t => new PaymentDuringShift(
                        t.Sum(f => f.PaymentAmount),
                        t.Key
                    ));
        }

        /// <summary>
        /// Selects by CanceledWorkerShiftId, so a refund lands in the shift where the cancel
        /// happened, which may differ from the shift that took the money. The transaction is dated
        /// with the prepayment's CreatedAt, and the sums are negated.
        /// </summary>
        private async Task<IEnumerable<PaymentDuringShift>> CreatePrePaymentRefundTransaction(int shiftId, int categoryId)
        {
            var prePayments = await _dbContext.PrePayments
                .Where(t => t.CanceledWorkerShiftId == shiftId)
                .Where(t => t.State == PrePaymentState.Canceled).Include(t => t.PaymentMethod).ToListAsync().ConfigureAwait(false);

            foreach (var t in prePayments)
            {
                var pm = AccountTransaction.CreatePrePaymentRefundTransaction(t.PaymentAmount, t.CreatedAt, categoryId, t.WorkerId, t.PaymentMethod.AccountId, t.Id, shiftId);
                _dbContext.AccountTransactions.Add(pm);
            }

            return prePayments.GroupBy(t => t.PaymentMethod.Type).Select(t => new PaymentDuringShift(
                        -t.Sum(f => f.PaymentAmount),
                        t.Key
                    ));
        }

        /// <summary>
        /// Only Accepted returns of this shift are booked, one transaction per return payment,
        /// dated at the return and credited to its creator. The projection reads just the needed
        /// columns, and the sums are negated.
        /// </summary>
        private async Task<IEnumerable<PaymentDuringShift>> CreateReturnOrderTransaction(int shiftId, int categoryId)
        {
            var returns = await _dbContext.OrderReturnPayments
              .Where(t => t.OrderReturn.WorkerShiftId == shiftId)
              .Where(t => t.OrderReturn.Status == OrderReturnStatus.Accepted).Select(t => new
              {
                  t.Amount,
                  t.OrderReturn.ReturnDate,
                  t.OrderReturn.CreatedById,
                  t.PaymentMethod.AccountId,
                  t.Id,
                  t.PaymentMethod.Type
              }).ToListAsync().ConfigureAwait(false);

            foreach (var t in returns)
            {
                var pm = AccountTransaction.CreateOrderReturnTransaction(t.Amount, t.ReturnDate, categoryId, t.CreatedById, t.AccountId, t.Id, shiftId);
                _dbContext.AccountTransactions.Add(pm);
            }


            return returns.GroupBy(t => t.Type).Select(t => new PaymentDuringShift(
                        -t.Sum(f => f.Amount),
                        t.Key
                    ));
        }




        /// <summary>
        /// Raises the worker percent on order items when the shift meets the active settings.
        /// Counting uses non-canceled orders whose Total is above MinimumOrderValue, but the raise
        /// then applies to items of every order of the shift, canceled or small ones included,
        /// whose OrderType has a settings item.
        /// </summary>
        private async Task HandleWorkerPercent(int shiftId)
        {
            var setting = await _dbContext.WorkerPercentSettings.AsNoTracking().Include(f => f.WorkerPercentSettingItems).FirstOrDefaultAsync();

            if(setting.IsActive)
            {
                var orders = _dbContext.Orders.Where(x => x.WorkerShiftId == shiftId).Where(x => !x.IsCanceled).Where(x => x.Total > setting.MinimumOrderValue);

                var ordersCount = await orders.CountAsync();
                var valuableOrdersCount = await orders.Where(x => x.Total >= setting.OrderValue).CountAsync();
                // This is double arithmetic: with no qualifying orders it is 0 * 100d / 0, which
                // gives NaN rather than an exception, and NaN fails every comparison below.
                var valuableOrdersPercentage = valuableOrdersCount * 100d / ordersCount;

                var shiftOrders = await _dbContext.Orders.Where(x => x.WorkerShiftId == shiftId).AsNoTracking().Include(x => x.OrderItems).ToListAsync();

                // The order count must be strictly above MinimumOrdersCount and the share at least
                // PercentageOrders. For example, 20 orders against a minimum of 10, with 12 at or
                // above OrderValue, gives 60, which passes a threshold of 50.
                if (ordersCount > setting.MinimumOrdersCount && valuableOrdersPercentage >= setting.PercentageOrders)
                {
                    foreach (var order in shiftOrders.GroupBy(f => f.OrderType))
                    {
                        var orderSetting = setting.WorkerPercentSettingItems.FirstOrDefault(x => x.OrderType == order.Key);

                        if (orderSetting != null)
                        {
                            // Увелчение зарплаты процента за выбранный тип заказа

                            foreach (var item in order.SelectMany(f=>f.OrderItems))
                            {
                                // The orders were loaded without tracking, so this one property is
                                // flagged through Entry for the caller's SaveChangesAsync.
                                item.WorkerPercent = orderSetting.IncreasedPercentage;
                                _dbContext.Entry(item).Property(x => x.WorkerPercent).IsModified = true;
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Adds one Accepted ShiftClosing transaction per payment type sum, which may be negative.
        /// Cash goes to the main cash account; Card, Cashless and any other type go to the main
        /// card account. Nothing is saved here.
        /// </summary>
        private async Task CreateShiftClosingTransactions(IEnumerable<PaymentDuringShift> paymentDuringShifts, int shiftId, int workerId)
        {
            var closeShiftCategory = await _dbContext.PaymentTransactionCategoryItems.FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.ShiftClosing);

            var cashMainAccount = await _dbContext.GetMainCashAccount();
            var cardMainAccount = await _dbContext.GetMainCardAccount();

            foreach (var item in paymentDuringShifts)
            {
                var transaction = new AccountTransaction
                {
                    Amount = item.Amount,
                    PaymentTransactionCategoryItemId = closeShiftCategory.Id,
                    WorkerShiftId = shiftId,
                    TransactionModelId = shiftId,
                    TransactionModelType = TransactionModelType.WorkerShift,
                    CreatedAt = DateTime.Now,
                    State = TransactionState.Accepted,
                    TransactionType = PaymentTransactionType.ShiftClosing,
                    WorkerId = workerId,
                    TransactionDate = DateTime.Now,
                    AccountId = item.PaymentType == PaymentType.Cash ? cashMainAccount.Id : cardMainAccount.Id
                };

                _dbContext.AccountTransactions.Add(transaction);
            }
        }

        /// <summary>
        /// Returns the first category of type WithOrder; every transaction made by the payment
        /// helpers uses it.
        /// </summary>
        private async Task<PaymentTransactionCategoryItem> GetShiftCategory()
        {
            return await _dbContext.PaymentTransactionCategoryItems.FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.WithOrder);
        }

        /// <summary>
        /// Passes the query service's result through unchanged.
        /// </summary>
        public async  Task<Result<ActiveShiftDto>> GetAppropriateShift(int workerId)
        {
            return await _shiftQueryService.GetAppropriateShift(workerId);
        }

        /// <summary>
        /// Cashless can come only from payment method types in the helpers, since
        /// MakeCashboxTransactionsAccepted maps every account to Cash or Card; a type with no
        /// entries sums to zero.
        /// </summary>
        private void CalculateShiftTotals(WorkerShift shift, IEnumerable<PaymentDuringShift> paymentDuringShifts)
        {
            shift.TotalCash = paymentDuringShifts.Where(t => t.PaymentType == PaymentType.Cash).Sum(t => t.Amount) + shift.CashAtStartOfShift;
            shift.TotalCard = paymentDuringShifts.Where(t => t.PaymentType == PaymentType.Card).Sum(t => t.Amount);
            shift.TotalCashless = paymentDuringShifts.Where(t => t.PaymentType == PaymentType.Cashless).Sum(t => t.Amount);
        }
    

        /// <summary>
        /// Links the shift's transactions that still point to it only through the model id and
        /// type by setting their WorkerShiftId.
        /// </summary>
        private Task<int> SetWorkerShiftIdToTransactions(int shiftId)
        {
            // ExecuteUpdateAsync runs as one UPDATE in the database without loading or tracking
            // entities and returns the number of rows changed; it runs inside the transaction that
            // CompleteWorkerShift opened on this context.
            return _dbContext.AccountTransactions
                .Where(t => t.WorkerShiftId == null
                            && t.TransactionModelType == TransactionModelType.WorkerShift
                            && t.TransactionModelId == shiftId)
                .ExecuteUpdateAsync(s => s.SetProperty(t => t.WorkerShiftId, shiftId));
        }
}

}
