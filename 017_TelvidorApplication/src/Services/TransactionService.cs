/*
 * Reads, filters, pages and totals account transactions, and creates, edits and cancels them for
 * worker shifts and for general accounts. Each edit first stores a history row holding the
 * transaction's previous values, so that GetTransactionHistory and the IsUpdated flag can show
 * earlier states. After a change is saved, a shift-linked transaction that is Done has its shift's
 * Difference recomputed, and most writes then call the account balance service to recalculate
 * balances. The shift cashbox update runs inside a database transaction, and the other writes save
 * directly through the shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Shared;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Npgsql.EntityFrameworkCore.PostgreSQL;

namespace Telvidor.Application.Services
{
    internal class TransactionService : ITransactionService
    {
        /// <summary>
        /// Shared EF Core context for every query and save; several methods save on it more than
        /// once, so later steps read rows the earlier saves wrote.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<TransactionService> _logger;
        /// <summary>
        /// Called after every write except CreateShiftCashboxTransaction to rebuild account
        /// balances from the stored transactions.
        /// </summary>
        private readonly IAccountBalanceService _accountBalanceService;
        /// <summary>
        /// Supplies the shift a new cashbox transaction is attached to, chosen by worker id.
        /// </summary>
        private readonly IShiftQueryService _shiftService;

        public TransactionService(TelviDorDbContext dbContext,
            ILogger<TransactionService> logger,
            IAccountBalanceService accountBalanceService,
            IShiftQueryService shiftService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _accountBalanceService = accountBalanceService;
            _shiftService = shiftService;
        }

        /// <summary>
        /// Projects the row straight into a DTO, so the account and category titles come from the
        /// same SQL query and no entities are tracked; ToAccountTitle stays null when there is no
        /// target account.
        /// </summary>
        public async Task<Result<TransactionDto>> GetTransaction(int id)
        {
            var transaction = await _dbContext.AccountTransactions
                .Select(f => new TransactionDto
                {
                    State = f.State,
                    TransactionType = f.TransactionType,
                    AccountId = f.AccountId,
                    AccountTitle = f.Account.Title,
                    Amount = f.Amount,
                    CategoryId = f.PaymentTransactionCategoryItemId,
                    CategoryTitle = f.PaymentTransactionCategoryItem.Title,
                    Comment = f.Comment,
                    Date = f.TransactionDate,
                    Id = f.Id,
                    WorkerId = f.WorkerId,
                    TransactionModelType = f.TransactionModelType,
                    TransactionModelId = f.TransactionModelId,
                    ToAccountTitle = f.ToAccountId.HasValue ? f.ToAccount.Title : null
                })
                .FirstOrDefaultAsync(x => x.Id == id);

            if (transaction is null) return Result<TransactionDto>.CreateFail("Transaction not found");

            return Result<TransactionDto>.CreateSuccess(transaction);
        }


        /// <summary>
        /// Builds one filtered query and reuses it four times: two sums, the page of items, and a
        /// count. Because of this, the totals and ItemsCount always describe the whole filtered
        /// set, not just the returned page.
        /// </summary>
        public async Task<PaginationObjectTransactionObject<TransactionDto>> GetTransactions(GetTransactionQuery q)
        {
            // The date range is inclusive at both ends; the shift filter is passed only when
            // WorkerShiftId is positive, so zero or a negative value means any shift.
            var baseQuery = _dbContext.AccountTransactions
                .Where(x => x.TransactionDate >= q.FromDate && x.TransactionDate <= q.ToDate)
                .WhereIf(q.WorkerShiftId > 0, x => x.WorkerShiftId == q.WorkerShiftId);

            // CategoryId filters on the parent category of the item, and SubCategoryId filters on
            // the item itself; zero disables each filter.
            if (q.CategoryId != 0)
                baseQuery = baseQuery.Where(f => f.PaymentTransactionCategoryItem.PaymentTransactionCategoryId == q.CategoryId);

            if (q.SubCategoryId != 0)
                baseQuery = baseQuery.Where(f => f.PaymentTransactionCategoryItemId == q.SubCategoryId);

            if (q.AccountId != 0)
                baseQuery = baseQuery.Where(f => f.AccountId == q.AccountId);

            // Only trailing whitespace is trimmed. If Comment is null, string.Format puts an empty
            // string into the pattern, which becomes "%%" and matches any non-null comment.
            string comment = q.Comment?.TrimEnd();
            // ILike is PostgreSQL's case-insensitive LIKE, so "cash" also finds "CASH refund". A
            // NULL comment makes ILIKE yield NULL, so such rows are returned by neither Has nor
            // NotHas. Other enum values leave the query unfiltered.
            switch (q.HasOrNotFilter)
            {
                case HasOrNotFilter.Has:
                    baseQuery = baseQuery.Where(x => EF.Functions.ILike(x.Comment, string.Format("%{0}%", comment)));
                    break;
                case HasOrNotFilter.NotHas:
                    baseQuery = baseQuery.Where(x => !EF.Functions.ILike(x.Comment, string.Format("%{0}%", comment)));
                    break;
            }

            // Used inside the projection as a correlated subquery, so IsUpdated is worked out in
            // SQL for each row.
            var historyQuery = _dbContext.AccountTransactionHistories.AsNoTracking();

            var query = baseQuery
                .Select(f => new TransactionDto
                {
                    State = f.State,
                    TransactionType = f.TransactionType,
                    AccountId = f.AccountId,
                    AccountTitle = f.AccountId.HasValue ? f.Account.Title : "--",
                    Amount = f.Amount,
                    CategoryId = f.PaymentTransactionCategoryItemId,
                    CategoryTitle = f.PaymentTransactionCategoryItem.Title,
                    Comment = f.Comment,
                    Date = f.TransactionDate,
                    Id = f.Id, 
                    ToAccountTitle = f.ToAccountId.HasValue ? f.ToAccount.Title : null, 
                    WorkerId = f.WorkerId,
                    WorkerName = f.State == TransactionState.Canceled ? f.CanceledWorker.Name : f.WorkerUpdatedId.HasValue ? f.WorkerUpdated.Name : f.Worker.Name,
                    TransactionModelId = f.TransactionModelId,
                    TransactionModelType = f.TransactionModelType,
                    ToAccountId = f.ToAccountId,
                    IsUpdated = historyQuery.Any(x => x.AccountTransactionId == f.Id),
                    IsIncome = AccountTransaction.IncomeTransactions.Contains(f.TransactionType),
                    IsOutcome = AccountTransaction.OutcomeTransactions.Contains(f.TransactionType),
                    WorkerShiftId = f.WorkerShiftId,
                    AccountType = f.AccountId.HasValue ? f.Account.Type : AccountType.Cash,
                });

            // The income and outcome filters run on the projected flags, so EF translates them
            // back into the IncomeTransactions and OutcomeTransactions membership tests in SQL.
            if (q.TFilter != TransactionOutcomeIncomeFilter.None)
            {
                query = query.WhereIf(q.TFilter == TransactionOutcomeIncomeFilter.Income, f => f.IsIncome);
                query = query.WhereIf(q.TFilter == TransactionOutcomeIncomeFilter.Outcome, f => f.IsOutcome);
            }

            // Canceled rows are listed and counted but left out of both sums. For example, Done
            // income rows of 300 and 200 and a canceled income row of 50 give TotalIncome 500.
            var totalIncome = await query.Where(f => f.State != TransactionState.Canceled && AccountTransaction.IncomeTransactions.Contains(f.TransactionType))
                .SumAsync(t => t.Amount);
            var totalOutcome = await query.Where(f => f.State != TransactionState.Canceled && AccountTransaction.OutcomeTransactions.Contains(f.TransactionType))
                .SumAsync(t => t.Amount);
            var total = totalIncome - totalOutcome;

            var transactions = new List<TransactionDto>();

            // IgnorePagination returns every matching row, newest first, which is useful for
            // exports or totals views.
            if (q.IgnorePagination)
            {
                transactions = await query
                    .OrderByDescending(x => x.Date)
                    .ToListAsync();
            }
            else
            {
                // CurrentPage counts from 1: page 3 with PageSize 20 skips 40 rows and takes rows
                // 41 to 60. Page 0 would give a negative Skip.
                transactions = await query
                    .OrderByDescending(x => x.Date)
                    .Skip((q.CurrentPage - 1) * q.PageSize)
                    .Take(q.PageSize)
                    .AsNoTracking()
                    .ToListAsync();
            }

            return new PaginationObjectTransactionObject<TransactionDto>
            {
                ItemsCount = await query.CountAsync(), Items = transactions, TotalIncome = totalIncome,
                TotalOutcome = totalOutcome, Total = total
            };
        }

        /// <summary>
        /// Returns the stored snapshots oldest first. When the transaction itself is canceled, its
        /// current row is added as the last entry, so the cancellation shows at the end of the
        /// timeline.
        /// </summary>
        public async Task<List<TransactionHistoryDto>> GetTransactionHistory(int transactionId)
        {
            // Each history row's WorkerName is the worker stored on that snapshot, who was the
            // last editor or the creator at the time of the snapshot.
            var histories = await _dbContext.AccountTransactionHistories
                .Where(f => f.AccountTransactionId == transactionId)
                .OrderBy(x => x.CreatedAt)
                .Select(f => new TransactionHistoryDto()
                {
                    Amount = f.Amount,
                    CategoryId = f.PaymentTransactionCategoryItemId,
                    CategoryTitle = f.PaymentTransactionCategoryItem.Title,
                    Comment = f.Comment,
                    Id = f.Id,
                    UpdatedAt = f.UpdatedAt,
                    WorkerName = f.Worker.Name,
                    WorkerUpdatedId = f.WorkerId,
                    State = f.State
                })
                .ToListAsync();

            // Only matches when the transaction is canceled; otherwise this yields null and
            // nothing is appended. Its WorkerName is the last editor, not the canceller.
            var transaction = await _dbContext.AccountTransactions
                .Where(t => t.Id == transactionId && t.State == TransactionState.Canceled)
                .Select(f => new TransactionHistoryDto()
                {
                    Amount = f.Amount,
                    CategoryId = f.PaymentTransactionCategoryItemId,
                    CategoryTitle = f.PaymentTransactionCategoryItem.Title,
                    Comment = f.Comment,
                    Id = f.Id,
                    UpdatedAt = f.UpdatedAt,
                    WorkerName = f.WorkerUpdatedId.HasValue ? f.WorkerUpdated.Name : null,
                    WorkerUpdatedId = f.WorkerUpdatedId,
                    State = f.State
                })
                .FirstOrDefaultAsync();

            if (transaction is not null)
            {
                histories.Add(transaction);
            }

            return histories;
        }

        /// <summary>
        /// Creates a New transaction on the main cash account for the worker's current shift. The
        /// transaction date must fall inside the shift's open period. A Collection also moves the
        /// amount to the main collection account.
        /// </summary>
        public async Task<Result<AccountTransaction>> CreateShiftCashboxTransaction(CreateShiftTransactionDto createTransactionFromCashboxDto)
        {
            PaymentTransactionCategoryItem category;
            // A Collection ignores the requested category and uses the first category item marked
            // as a Transfer type.
            if (createTransactionFromCashboxDto.TransactionType == PaymentTransactionType.Collection)
            {
                category = await _dbContext.PaymentTransactionCategoryItems.FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.Transfer);
            }
            else
            {
                category = await _dbContext.PaymentTransactionCategoryItems.Include(x => x.PaymentTransactionCategory)
                    .FirstOrDefaultAsync(x => x.Id == createTransactionFromCashboxDto.PaymentTransactionCategoryItemId);
            }
            if (category is null)
            {
                return Result<AccountTransaction>.CreateFail(Constants.PaymentCategoryItemDoesntExist);
            }
            // The direction check is skipped for Collection, whose category was loaded without its
            // parent category; IsCategoryDirectionValid would accept Collection anyway.
            if (createTransactionFromCashboxDto.TransactionType is not PaymentTransactionType.Collection )
            {
                if (!IsCategoryDirectionValid(category.PaymentTransactionCategory.Type, createTransactionFromCashboxDto.TransactionType))
                {
                    return Result<AccountTransaction>.CreateFail(Constants.CategoryDirectionMismatch);
                }
            }

            var account = await _dbContext.GetMainCashAccount();

            if (account is null)
            {
                return Result<AccountTransaction>.CreateFail(Constants.EntityNotFound);
            }

            // A failed shift lookup keeps its error code and message, so the caller sees the shift
            // service's reason.
            var shiftResult = await _shiftService.GetAppropriateShift(createTransactionFromCashboxDto.WorkerId);

            if (!shiftResult.IsSuccess)
            {
                return Result<AccountTransaction>.CreateFail(shiftResult.ErrorCode, shiftResult.Message);
            }

            var shift = shiftResult.Value;

            // The date must lie between the shift's creation and closing times. A ClosedAt of
            // DateTime.MinValue is taken as a still-open shift, so only the lower bound applies to
            // it.
            if (createTransactionFromCashboxDto.CreatedAt < shift.CreatedAt ||
                (shift.ClosedAt != DateTime.MinValue && createTransactionFromCashboxDto.CreatedAt > shift.ClosedAt))
            {
                return Result<AccountTransaction>.CreateFail(Constants.DateError);
            }

            // TransactionModelId and WorkerShiftId both hold the shift id. TryGetWorkerShift later
            // resolves the shift through TransactionModelId, and HandleShiftDifference sums the
            // shift through WorkerShiftId.
            var transaction = new AccountTransaction
            {
                WorkerId = createTransactionFromCashboxDto.WorkerId,
                Amount = createTransactionFromCashboxDto.Amount,
                Comment = createTransactionFromCashboxDto.Comment,
                CreatedAt = DateTime.Now,
                TransactionDate = createTransactionFromCashboxDto.CreatedAt,
                State = TransactionState.New,
                TransactionType = createTransactionFromCashboxDto.TransactionType,
                PaymentTransactionCategoryItemId = category.Id,
                AccountId = account.Id,
                TransactionModelId = shift.Id,
                TransactionModelType = TransactionModelType.WorkerShift,
                WorkerShiftId = shift.Id,
            };

            // The collection account's balance is changed on the tracked entity, so the single
            // SaveChangesAsync below stores it together with the new transaction.
            if (createTransactionFromCashboxDto.TransactionType == PaymentTransactionType.Collection)
            {
                var collectionAccount = await _dbContext.GetMainCollectionAccount();
                collectionAccount.Balance += createTransactionFromCashboxDto.Amount;
                transaction.ToAccountId = collectionAccount.Id;
            }
            _dbContext.AccountTransactions.Add(transaction);

            await _dbContext.SaveChangesAsync();

            return Result<AccountTransaction>.CreateSuccess(transaction);
        }

        /// <summary>
        /// Runs the update inside a database transaction. Any returned Result, success or failure,
        /// is committed. An exception, including the one TryGetWorkerShift throws when no shift is
        /// found, rolls back, is logged and becomes Result.Fail.
        /// </summary>
        public async Task<Result> UpdateShfitTransaction(UpdateTransactionDto updateShiftTransactionDto)
        {
            using IDbContextTransaction dbTransaction = await _dbContext.Database.BeginTransactionAsync();

            try
            {
                var result = await UpdateShiftTransactionInner(updateShiftTransactionDto);

                await dbTransaction.CommitAsync();

                return result;
            }
            catch (Exception e)
            {
                await dbTransaction.RollbackAsync();

                _logger.LogError(e.ToString());

                return Result.Fail;
            }

        }

        /// <summary>
        /// Checks that the transaction exists, is not a Correction, and belongs to a worker shift.
        /// It then checks the new date against the shift, snapshots the old values into history,
        /// applies the edits, and recomputes the shift difference and the balances.
        /// </summary>
        private async Task<Result> UpdateShiftTransactionInner(UpdateTransactionDto updateShiftTransactionDto)
        {
            var transaction = await _dbContext.AccountTransactions
                .FirstOrDefaultAsync(x => x.Id == updateShiftTransactionDto.Id);

            if (transaction is null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            if (transaction.TransactionType is PaymentTransactionType.Correction)
            {
                return Result.CreateFail(Constants.ShiftEntityCannotBeUpdated);
            }

            if (transaction.TransactionModelType != TransactionModelType.WorkerShift)
            {
                return Result.CreateFail(Constants.NoAccess);
            }

            // Throws when the transaction has no matching shift; the enclosing try/catch in
            // UpdateShfitTransaction turns that into a rollback.
            var workerShift = await TryGetWorkerShift(transaction);

            if (updateShiftTransactionDto.CreatedAt > DateTime.Now)
            {
                return Result.CreateFail(Constants.TransactionDateCannotBeGreaterThanNow);
            }

            // Allows one minute of slack before the shift start. With a shift created at 10:00:30,
            // a date of 09:59:45 passes, while 09:59:29 is rejected and the shift start is
            // returned in the message.
            if (workerShift.Created.AddMinutes(-1) > updateShiftTransactionDto.CreatedAt)
            {
                return Result.CreateFail(Constants.TransactionDateCannotBeLowerThanCreatedWorkerShiftDate,
                    workerShift.Created.ToString("dd.MM.yyyy HH:mm:ss"));
            }

            // Only a closed shift has an upper bound; an open shift accepts any date up to now.
            if (workerShift.IsClosed)
            {
                if (workerShift.Closed < updateShiftTransactionDto.CreatedAt)
                {
                    return Result.CreateFail(Constants.TransactionDateCannotBeGreaterThanClosedWorkerShiftDate,
                        workerShift.Closed.ToString("dd.MM.yyyy HH:mm:ss"));
                }
            }

            // Copies the pre-edit values. WorkerId records whoever last touched the row, the
            // editor if there is one and otherwise the creator, so each snapshot names the author
            // of the state it preserves.
            var history = new AccountTransactionHistory
            {
                WorkerId = transaction.WorkerUpdatedId ?? transaction.WorkerId,
                AccountTransactionId = transaction.Id,
                AccountId = transaction.AccountId,
                Amount = transaction.Amount,
                Comment = transaction.Comment,
                CreatedAt = DateTime.Now,
                PaymentTransactionCategoryItemId = transaction.PaymentTransactionCategoryItemId,
                State = transaction.State,
                TransactionDate = transaction.TransactionDate,
                TransactionType = transaction.TransactionType,
                WorkerUpdatedId = transaction.WorkerUpdatedId,
                UpdatedAt = transaction.UpdatedAt,
            };

            _dbContext.AccountTransactionHistories.Add(history);

            transaction.TransactionDate = updateShiftTransactionDto.CreatedAt;
            transaction.UpdatedAt = DateTime.Now;

            // The acting worker becomes the last editor; WorkerId, the original creator, is kept.
            transaction.WorkerUpdatedId = updateShiftTransactionDto.WorkerId;

            transaction.Comment = updateShiftTransactionDto.Comment;
            transaction.Amount = updateShiftTransactionDto.Amount;


            // A category id of zero or less keeps the current category. The direction is checked
            // only when the item exists, and the id is assigned whether or not the lookup found a
            // row.
            if (updateShiftTransactionDto.PaymentTransactionCategoryItemId > 0)
            {
                var category = await _dbContext.PaymentTransactionCategoryItems.Include(x => x.PaymentTransactionCategory)
                    .FirstOrDefaultAsync(x => x.Id == updateShiftTransactionDto.PaymentTransactionCategoryItemId);

                if (category is not null)
                {
                    if (!IsCategoryDirectionValid(category.PaymentTransactionCategory.Type, transaction.TransactionType))
                    {
                        return Result.CreateFail(Constants.CategoryDirectionMismatch);
                    }
                }

                transaction.PaymentTransactionCategoryItemId = updateShiftTransactionDto.PaymentTransactionCategoryItemId;
            }

            // The save must come before HandleShiftDifference, because that method sums the shift
            // from the database and would otherwise read the old amount.
            await _dbContext.SaveChangesAsync();

            // Only Done transactions count toward the shift difference; a New transaction is
            // edited without recomputing it.
            if (transaction.State == TransactionState.Done)
            {
                await HandleShiftDifference(workerShift);
            }

            await _accountBalanceService.RecalculateAccountBalances();

            return Result.Success;
        }


        /// <summary>
        /// Creates an account transaction that is not tied to a shift. It is marked Done at once
        /// and triggers a balance recalculation.
        /// </summary>
        public async Task<Result<AccountTransaction>> CreateDefaultTransaction(
            CreateUpdateAccountTransactionDto createUpdateAccountTransactionDto)
        {
            PaymentTransactionCategoryItem category = null;
            // A Transfer ignores the requested category and uses the first item marked as a
            // Transfer type, loaded without its parent, which is why the direction check below
            // skips Transfers.
            if (createUpdateAccountTransactionDto.TransactionType == PaymentTransactionType.Transfer)
            {
                category = await _dbContext.PaymentTransactionCategoryItems.FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.Transfer);
            }
            else
            {
                category = await _dbContext.PaymentTransactionCategoryItems.Include(x => x.PaymentTransactionCategory)
                    .FirstOrDefaultAsync(x => x.Id == createUpdateAccountTransactionDto.PaymentTransactionCategoryItemId);
            }

            if (category is null)
            {
                return Result<AccountTransaction>.CreateFail(Constants.PaymentCategoryItemDoesntExist);
            }

            if (createUpdateAccountTransactionDto.TransactionType is not PaymentTransactionType.Transfer)
            {
                if (!IsCategoryDirectionValid(category.PaymentTransactionCategory.Type,
                        createUpdateAccountTransactionDto.TransactionType))
                {
                    return Result<AccountTransaction>.CreateFail(Constants.CategoryDirectionMismatch);
                }
            }

            var transaction = new AccountTransaction
            {
                AccountId = createUpdateAccountTransactionDto.AccountId,
                Amount = createUpdateAccountTransactionDto.Amount,
                Comment = createUpdateAccountTransactionDto.Comment,
                CreatedAt = DateTime.Now,
                PaymentTransactionCategoryItemId = category.Id,
                State = TransactionState.Done,
                TransactionDate = createUpdateAccountTransactionDto.CreatedAt == DateTime.MinValue ? DateTime.Now : createUpdateAccountTransactionDto.CreatedAt,
                TransactionModelType = TransactionModelType.Default,
                TransactionType = createUpdateAccountTransactionDto.TransactionType,
                WorkerId = createUpdateAccountTransactionDto.WorkerId
            };

            // ToAccountId is set only for a Transfer, and only when the caller gives one; other
            // types never get a target account here.
            if (createUpdateAccountTransactionDto.TransactionType == PaymentTransactionType.Transfer)
            {
                if (createUpdateAccountTransactionDto.ToAccountId.HasValue)
                {
                    transaction.ToAccountId = createUpdateAccountTransactionDto.ToAccountId;
                }
            }

            _dbContext.AccountTransactions.Add(transaction);

            await _dbContext.SaveChangesAsync();

            await _accountBalanceService.RecalculateAccountBalances();

            return Result<AccountTransaction>.CreateSuccess(transaction);
        }


        /// <summary>
        /// Edits any transaction type except Correction, including the account. Unlike the shift
        /// update, it has no shift checks and no shift difference recomputation, and it saves
        /// without an explicit database transaction.
        /// </summary>
        public async Task<Result> UpdateDefaultTransaction(
            CreateUpdateAccountTransactionDto createUpdateAccountTransactionDto)
        {
            var transaction = await _dbContext.AccountTransactions
                .FirstOrDefaultAsync(x => x.Id == createUpdateAccountTransactionDto.Id);

            if (transaction is null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }
            if (transaction.TransactionType is PaymentTransactionType.Correction)
            {
                return Result.CreateFail(Constants.ShiftEntityCannotBeUpdated);
            }
            // The date must be strictly earlier than now; the shift update only rejects dates
            // later than now.
            if (createUpdateAccountTransactionDto.CreatedAt >= DateTime.Now)
            {
                return Result.CreateFail(Constants.TransactionDateCannotBeGreaterThanNow);
            }

            // Snapshot of the pre-edit values, stored in the same SaveChangesAsync as the edit.
            var history = new AccountTransactionHistory
            {
                WorkerId = transaction.WorkerUpdatedId ?? transaction.WorkerId,
                AccountTransactionId = transaction.Id,
                AccountId = transaction.AccountId,
                Amount = transaction.Amount,
                Comment = transaction.Comment,
                CreatedAt = DateTime.Now,
                PaymentTransactionCategoryItemId = transaction.PaymentTransactionCategoryItemId,
                State = transaction.State,
                TransactionDate = transaction.TransactionDate,
                TransactionType = transaction.TransactionType,
                UpdatedAt = transaction.UpdatedAt,
            };

            _dbContext.AccountTransactionHistories.Add(history);

            if (createUpdateAccountTransactionDto.AccountId != transaction.AccountId)
            {
                transaction.AccountId = createUpdateAccountTransactionDto.AccountId;
            }

            transaction.TransactionDate = createUpdateAccountTransactionDto.CreatedAt;
            transaction.UpdatedAt = DateTime.Now;
            transaction.WorkerUpdatedId = createUpdateAccountTransactionDto.WorkerId;
            transaction.Comment = createUpdateAccountTransactionDto.Comment;
            transaction.Amount = createUpdateAccountTransactionDto.Amount;
            
            // A category id of zero or less keeps the current category. A found item must match
            // the transaction's direction, and the id is assigned even when no item was found.
            if (createUpdateAccountTransactionDto.PaymentTransactionCategoryItemId > 0)
            {
                var category = await _dbContext.PaymentTransactionCategoryItems.Include(x => x.PaymentTransactionCategory)
                    .FirstOrDefaultAsync(x => x.Id == createUpdateAccountTransactionDto.PaymentTransactionCategoryItemId);

                if (category is not null)
                {
                    if (!IsCategoryDirectionValid(category.PaymentTransactionCategory.Type, transaction.TransactionType))
                    {
                        return Result.CreateFail(Constants.CategoryDirectionMismatch);
                    }
                }

                transaction.PaymentTransactionCategoryItemId = createUpdateAccountTransactionDto.PaymentTransactionCategoryItemId;
            }

            await _dbContext.SaveChangesAsync();

            await _accountBalanceService.RecalculateAccountBalances();

            return Result.Success;
        }

        /// <summary>
        /// Marks the transaction as Canceled and records who cancelled it and when. Already
        /// canceled rows, shift-close rows and Correction rows are refused. The row is kept, so
        /// lists still show it while totals leave it out.
        /// </summary>
        public async Task<Result> CancelTransaction(int transactionId, int workerId)
        {
            var transaction =
                await _dbContext.AccountTransactions.FirstOrDefaultAsync(x => x.Id == transactionId);

            if (transaction is null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            if (transaction.State == TransactionState.Canceled)
            {
                return Result.CreateFail(Constants.EntityCanceled);
            }

            if (transaction.TransactionType is PaymentTransactionType.WorkerShiftClose or PaymentTransactionType.Correction)
            {
                return Result.CreateFail(Constants.ShiftEntityCannotBeCanceled);
            }

            // The state is captured before it is overwritten, so the shift difference is
            // recomputed only when a Done transaction leaves the shift totals.
            var state = transaction.State;

            transaction.State = TransactionState.Canceled;
            transaction.CanceledWorkerId = workerId;
            transaction.CanceledAt = DateTime.Now;

            // Saved before HandleShiftDifference, so its query, which skips Canceled rows, no
            // longer counts this transaction.
            await _dbContext.SaveChangesAsync();

            if (state == TransactionState.Done && transaction.TransactionModelType == TransactionModelType.WorkerShift)
            {
                // Not wrapped in a try/catch here, so a missing shift raises the exception from
                // TryGetWorkerShift after the cancellation has already been saved.
                var workerShift = await TryGetWorkerShift(transaction);

                await HandleShiftDifference(workerShift);
            }

            await _accountBalanceService.RecalculateAccountBalances();

            return Result.Success;
        }

        /// <summary>
        /// Resolves the shift through TransactionModelId, and only for WorkerShift transactions;
        /// any other case, or a missing row, throws ArgumentNullException with the message given as
        /// its parameter name.
        /// </summary>
        private async Task<WorkerShift> TryGetWorkerShift(AccountTransaction transaction)
        {
            WorkerShift workerShift = null;
            if (transaction.TransactionModelType == TransactionModelType.WorkerShift)
            {
                workerShift = await _dbContext.WorkerShifts
                    .FirstOrDefaultAsync(f => f.Id == transaction.TransactionModelId);
            }

            if (workerShift is null)
            {
                throw new ArgumentNullException($"Can not find workershift for transaction {transaction.Id}");
            }

            return workerShift;
        }

        /// <summary>
        /// Compares the shift's net movement with the amount recorded at shift close. For example,
        /// incomes 500 and outcomes 120 give a net of 380; against a close total of 400 that is
        /// -20, stored as Minus with Difference 20.
        /// </summary>
        private async Task HandleShiftDifference(WorkerShift workerShift)
        {
            if (workerShift is null || workerShift.Id == 0) return;

            // Uses non-canceled rows linked by WorkerShiftId, which is the link
            // CreateShiftCashboxTransaction sets.
            IQueryable<AccountTransaction> shiftTransactionQuery = _dbContext.AccountTransactions
                .Where(f => f.State != TransactionState.Canceled)
                .Where(f => f.WorkerShiftId == workerShift.Id);

            // The close total has no state filter; CancelTransaction never cancels
            // WorkerShiftClose rows.
            decimal closedTransactionTotal = await _dbContext.AccountTransactions
                .Where(x => x.TransactionType == PaymentTransactionType.WorkerShiftClose && x.WorkerShiftId == workerShift.Id)
                .SumAsync(x => x.Amount);

            decimal totalIncomes = await shiftTransactionQuery
                .Where(f => AccountTransaction.IncomeTransactions.Contains(f.TransactionType))
                .SumAsync(f => f.Amount);

            decimal totalOutcomes = await shiftTransactionQuery
                .Where(f => AccountTransaction.OutcomeTransactions.Contains(f.TransactionType))
                .SumAsync(f => f.Amount);

            decimal diff = totalIncomes - totalOutcomes;

            workerShift.Difference = diff - closedTransactionTotal;
            // The sign is recorded in ShiftDifferenceType before Math.Abs removes it from
            // Difference, so both fields must be read together.
            workerShift.ShiftDifferenceType = workerShift.Difference == decimal.Zero
                ? ShiftDifferenceType.None
                : workerShift.Difference > decimal.Zero
                    ? ShiftDifferenceType.Plus
                    : ShiftDifferenceType.Minus;

            workerShift.Difference = Math.Abs(workerShift.Difference);

            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Returns whether a transaction type may use a category of the given direction.
        /// Collection, Transfer and categories marked Both always pass; Income needs an Income
        /// category and Outcome needs an Outcome category; any other type passes. For example, an
        /// Outcome transaction with an Income category returns false.
        /// </summary>
        private bool IsCategoryDirectionValid(TransactionCategoryDirection direction, PaymentTransactionType transactionType)
        {
            if (transactionType is PaymentTransactionType.Collection or PaymentTransactionType.Transfer)
            {
                return true;
            }
            if (direction == TransactionCategoryDirection.Both)
            {
                return true;
            }

            return transactionType switch
            {
                PaymentTransactionType.Income => direction == TransactionCategoryDirection.Income,
                PaymentTransactionType.Outcome => direction == TransactionCategoryDirection.Outcome,
                _ => true
            };
        }
    }
}
