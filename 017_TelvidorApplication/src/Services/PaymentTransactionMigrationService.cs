/*
 * Converts historical payment records of closed worker shifts into account transactions, then has
 * the balance service recalculate account balances. MigrateHistoricalData selects the closed, not
 * yet migrated shifts created on or after the configured year's first day. It then runs the
 * migration steps in a fixed order, each one saving its own changes and clearing the change
 * tracker. A static semaphore allows only one migration run at a time in the process. Order
 * payments are saved one shift at a time, and the shift is marked as migrated together with its
 * transactions.
 */
using Evnovik.Integration;
using TelviDor.Domain.Enumerations;
using Telvidor.Application.Common.Options;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Telvidor.Application.Extensions;
using System.Linq;
using System;

namespace Telvidor.Application.Services
{
    public partial class PaymentTransactionMigrationService : IPaymentTransactionMigrationService
    {
        /// <summary>
        /// Static, so it is shared by every instance of the service in the process, not just by one
        /// scoped instance.
        /// </summary>
        private static SemaphoreSlim _semaphorMigration = new SemaphoreSlim(1);
        private readonly TelviDorDbContext _dbContext;
        private readonly IAccountBalanceService _accountBalanceService;
        private readonly IOptions<TransactionMigrationOption> _options;
        private readonly ILogger<PaymentTransactionMigrationService> _logger;

        public PaymentTransactionMigrationService(TelviDorDbContext dbContext,
            IAccountBalanceService accountBalanceService,
            IOptions<TransactionMigrationOption> options,
            ILogger<PaymentTransactionMigrationService> logger)
        {
            _dbContext = dbContext;
            _accountBalanceService = accountBalanceService;
            _options = options;
            _logger = logger;
        }

        public async Task<Result> MigrateHistoricalData()
        {
            _logger.LogInformation("Starting payment transaction migration...");

            // A zero timeout makes WaitAsync return false at once if a run is already in progress;
            // the caller then gets Success even though nothing was migrated by this call.
            if (!await _semaphorMigration.WaitAsync(TimeSpan.FromSeconds(0)))
            {
                return Result.Success;
            }
            try
            {
            var fromDate = GetMigrationDate();

            // Closed equal to DateTime.MinValue means the shift is still open. Only the date part
            // is compared, so any shift created on the first day of the migration year counts.
            var workerShifts = await _dbContext
                    .WorkerShifts
                    .Where(t => t.Closed != DateTime.MinValue
                        && !t.IsMigrated
                        && t.Created.Date >= fromDate.Date)
                    .ToListAsync();

            // This is a deferred LINQ query over the in-memory list. Each migration step
            // enumerates it again, and EF turns its Contains calls into an IN list of the shift
            // ids.
            var workersShiftId = workerShifts.Select((t) => t.Id);

                // The steps run in order and each one commits its own SaveChanges, so a failure
                // part way leaves the earlier steps saved. Balances are recalculated only after
                // every transaction has been written.
                await SetTransactionsWorkerShiftId();
                await MigrateOrderPayments(workerShifts);
                await MigratePayedOrderDebts(workersShiftId);
                await MigrateOrderReturnPayments(workersShiftId);
                await MigratePrepayments(workersShiftId);
                await MigrateReturnPrepayments(workersShiftId);
                await _accountBalanceService.RecalculateAccountBalances();
                _logger.LogInformation("Миграция данных успешно завершенно");

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Migration failed");
                // The semaphore is still released by the finally block on this path.
                return Result.CreateFail(ex.Message);
            }
            finally
            {
                _semaphorMigration.Release();
            }

            return Result.Success;
        }

        /// <summary>
        /// The same OrderAmount category item is used for every transaction kind that is created
        /// here.
        /// </summary>
        private async Task<PaymentTransactionCategoryItem> GetShiftCategory()
        {
            return (await _dbContext.PaymentTransactionCategoryItems
                    .FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.OrderAmount))!;
        }

        /// <summary>
        /// Reads the ids of paid, closed orders in the selected shifts, then projects their
        /// payments into OPayment rows. Each payment becomes one order transaction.
        /// </summary>
        private async Task MigrateOrderPayments(IEnumerable<WorkerShift> workerShifts)
        {
            
            // This is the same deferred shift-id query as in the caller, rebuilt from the shift
            // list that was passed in.
            var workersShiftIdList = workerShifts.Select((t) => t.Id); 
		    var ordersTouched = await _dbContext.Orders
                .Where(t => t.WorkerShiftId != null &&
                            t.Closed != DateTime.MinValue).OnlyPayed()
                .Where(t => workersShiftIdList.Contains(t.WorkerShiftId!.Value)).Select(t => t.Id).ToListAsync();
            
            var orderPayments = await _dbContext
                .OrderPayments
                .Where(t => ordersTouched.Contains(t.OrderId)).Select(t => new OPayment
                {
                    Amount = t.PaymentAmount,
                    Type = t.PaymentMethod.Type,
                    OrderId = t.OrderId,
                    ShiftId = t.Order.WorkerShiftId!.Value,
                    Change = t.Order.Change,
                    Closed = t.Order.Closed,
                    PaymentMethodId = t.PaymentMethodId,
                    AccountId = t.PaymentMethod.AccountId,
                    WorkerId = t.Order.WorkerCloseId
                })
                .ToListAsync();

            _logger.LogInformation("Кол-во смен для миграции {Count}", workerShifts.Count());

            await _dbContext.PaymentMethods.ToListAsync();
            var category = await GetShiftCategory();
            var accountTransactions = new List<AccountTransaction>();
            // Payments are grouped per shift so that each shift's transactions can be saved
            // together with its IsMigrated flag.
            foreach (var workerShift in workerShifts)
            {
                var payments = orderPayments.Where(t => t.ShiftId == workerShift.Id);
                foreach (var item in payments.GroupBy(t => t.OrderId))
                {
                    foreach (var payment in item)
                    {
                        // Only the first cash payment of an order has the change deducted, because
                        // of the break below. For example, a cash payment of 1000 with change 150
                        // is recorded as 850, while a second cash payment on the same order keeps
                        // its full amount.
                        if (payment.Type == PaymentType.Cash)
                        {
                            // cash payment type should subtract change amount
                            payment.Amount = payment.Amount - payment.Change;
                            break;
                        }
                    }
                }

                foreach (var payment in payments)
                {
                    var accountTransaction = AccountTransaction.CreateOrderTransaction(
                       payment.Amount,
                       payment.Closed,
                       category.Id,
                       payment.WorkerId,
                       payment.AccountId,
                       payment.OrderId,
                       payment.ShiftId);

                    accountTransactions.Add(accountTransaction);
                }

                // After the first iteration, ChangeTracker.Clear has detached the shifts loaded at
                // the start. Entry then attaches each shift unchanged, so only these two
                // properties, marked as modified, are written.
                workerShift.IsMigrated = true;
                workerShift.SyncId ??= Guid.NewGuid();
                _dbContext.Entry(workerShift).Property(t => t.IsMigrated).IsModified = true;
                _dbContext.Entry(workerShift).Property(t => t.SyncId).IsModified = true;

                // The list is saved and cleared once per shift, so every transaction is inserted
                // exactly once. Clearing the tracker keeps the context from growing across shifts.
                _dbContext.AccountTransactions.AddRange(accountTransactions);
                await _dbContext.SaveChangesAsync();
                accountTransactions.Clear();
                _dbContext.ChangeTracker.Clear();
                _logger.LogInformation("Смена {Id} миграция завершена", workerShift.Id);
            }
        }

        /// <summary>
        /// Creates one debt payment transaction for each paid order debt that belongs to a selected
        /// shift. It uses the debt's Created time and its payment method's account.
        /// </summary>
        private async Task MigratePayedOrderDebts(IEnumerable<int> workerShiftsIdList)
        {
            var category = await GetShiftCategory();

            var payedOrdersDebts = await _dbContext.PayedOrderDebts
                    .Where(t => t.WorkerShiftId != null)
                    .Where(t => workerShiftsIdList.Contains(t.WorkerShiftId!.Value))
                    .Include(p => p.PaymentMethod).ToListAsync();

            foreach (var payedOrderDebt in payedOrdersDebts)
            {
                var accountTransaction = AccountTransaction.CreateDebtPaymentTransaction(
                    payedOrderDebt.Amount,
                    payedOrderDebt.Created,
                    category.Id,
                    payedOrderDebt.WorkerId,
                    payedOrderDebt.PaymentMethod.AccountId,
                    payedOrderDebt.Id,
                    payedOrderDebt.WorkerShiftId);

                _dbContext.AccountTransactions.Add(accountTransaction);
            }
            await _dbContext.SaveChangesAsync();
            _dbContext.ChangeTracker.Clear();
        }

        /// <summary>
        /// Skips canceled returns. The transaction is dated by ReturnDate and attributed to the
        /// worker who created the return.
        /// </summary>
        private async Task MigrateOrderReturnPayments(IEnumerable<int> workerShiftsIdList)
        {
            var category = await GetShiftCategory();

            var orderReturnPayments = await _dbContext.OrderReturnPayments
                .Where(t => t.OrderReturn.Status != OrderReturnStatus.Canceled)
                .Where(t => workerShiftsIdList.Contains(t.OrderReturn.WorkerShiftId))
                .Include(p => p.PaymentMethod).Include(p => p.OrderReturn).ToListAsync();


            foreach (var orderReturnPayment in orderReturnPayments)
            {
                var accountTransaction = AccountTransaction.CreateOrderReturnTransaction(
                    orderReturnPayment.Amount,
                    orderReturnPayment.OrderReturn.ReturnDate,
                    category.Id,
                    orderReturnPayment.OrderReturn.CreatedById,
                    orderReturnPayment.PaymentMethod.AccountId,
                    orderReturnPayment.Id,
                    orderReturnPayment.OrderReturn.WorkerShiftId);

                _dbContext.AccountTransactions.Add(accountTransaction);
            }
            await _dbContext.SaveChangesAsync();
             _dbContext.ChangeTracker.Clear();

        }

        /// <summary>
        /// Covers prepayments taken in a selected shift, keeping only those that pass the OnlyPayed
        /// filter.
        /// </summary>
        private async Task MigratePrepayments(IEnumerable<int> workerShiftsIdList)
        {
            var category = await GetShiftCategory();

            var prepayments = await _dbContext.PrePayments
                .OnlyPayed()
                .Where(t => workerShiftsIdList.Contains(t.WorkerShiftId))
                .Include(p => p.PaymentMethod).ToListAsync();

            foreach (var prepayment in prepayments)
            {
                var accountTransaction = AccountTransaction.CreatePreorderPrepaymentTransaction(
                   prepayment.PaymentAmount,
                   prepayment.CreatedAt,
                   category.Id,
                   prepayment.WorkerId,
                   prepayment.PaymentMethod.AccountId,
                   prepayment.Id,
                   prepayment.WorkerShiftId);

                _dbContext.AccountTransactions.Add(accountTransaction);
            }
            await _dbContext.SaveChangesAsync();
            _dbContext.ChangeTracker.Clear();
        }

        /// <summary>
        /// Selects refunded prepayments whose cancelling shift is in the list and records each one
        /// as an order return transaction.
        /// </summary>
        private async Task MigrateReturnPrepayments(IEnumerable<int> workerShiftsIdList)
        {
            var category = await GetShiftCategory();

            var prepayments = await _dbContext.PrePayments
                    .Where(t => t.State == PrePaymentState.Refund)
                    .Where(t => t.CanceledWorkerShiftId != null)
                    .Where(t => workerShiftsIdList.Contains(t.CanceledWorkerShiftId!.Value))
                    .Include(p => p.PaymentMethod).ToListAsync();

            foreach (var prepayment in prepayments)
            {
                var accountTransaction = AccountTransaction.CreateOrderReturnTransaction(
                   prepayment.PaymentAmount,
                   prepayment.CreatedAt,
                   category.Id,
                   prepayment.WorkerId,
                   prepayment.PaymentMethod.AccountId,
                   prepayment.Id,
                   prepayment.WorkerShiftId);

                _dbContext.AccountTransactions.Add(accountTransaction);
            }
            await _dbContext.SaveChangesAsync();
            _dbContext.ChangeTracker.Clear();
        }

        public DateTime GetMigrationDate()
        {
            // Year 0 is the default for an unset integer option, so a fixed fallback year applies
            // in that case. Otherwise Year 2024, for example, yields 1 January 2024.
            if (_options.Value.Year == 0)
            {
                return new DateTime(2026, 1, 1);
            }
            else
            {
                return new DateTime(_options.Value.Year, 1, 1);
            }
        }
    

        /// <summary>
        /// Links every transaction that points to a shift only through the model id and type by
        /// setting its WorkerShiftId.
        /// </summary>
        private Task<int> SetTransactionsWorkerShiftId()
        {
            // Runs as one UPDATE statement in the database, without loading entities or using the
            // change tracker. It copies TransactionModelId into WorkerShiftId, and the affected
            // row count it returns is not used by the caller.
            return _dbContext.AccountTransactions
                .Where(t => t.WorkerShiftId == null && t.TransactionModelType == TransactionModelType.WorkerShift)
                .ExecuteUpdateAsync(s => s.SetProperty(t => t.WorkerShiftId, t => t.TransactionModelId));
        }
}
}
