/*
 * Turns synchronization messages, which refer to workers, accounts, categories and transactions by
 * their ArticulId, into transaction service calls that use internal Ids. Each handler first
 * resolves the rows a message refers to and returns a DataNotFound failure at the first missing
 * one. It then builds a DTO and delegates to the transaction service. Creation also stamps the new
 * transaction's ArticulId with the message Id, which is the value later cancel and update messages
 * are matched on. Workers are read untracked and only if not soft-deleted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using TelviDor.Shared.DTO;

namespace Telvidor.Application.Services
{
    public class SynchronizationTransactionHandler : ISynchronizationTransactionHandler
    {
        /// <summary>
        /// Used for the ArticulId lookups and for writing the ArticulId back after creation.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ITransactionService _transactionService;
        public SynchronizationTransactionHandler(TelviDorDbContext dbContext,
            ITransactionService transactionService)
        {
            _dbContext = dbContext;
            _transactionService = transactionService;

        }

        /// <summary>
        /// The transaction is checked before the worker, so when both are missing the transaction
        /// error is returned.
        /// </summary>
        public async Task<Result> HandleCancelTransaction(SynchronizationCancel synchronizationCancel)
        {
            var transaction =
                await _dbContext.AccountTransactions.FirstOrDefaultAsync(x => x.ArticulId == synchronizationCancel.EntityId);
            if (transaction is null)
            {
                return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound,
                    $"Транзакция с id {synchronizationCancel.EntityId} не существует");
            }
            var adminWorker =
                await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).FirstOrDefaultAsync(x => x.ArticulId == synchronizationCancel.WorkerId);
            if (adminWorker is null)
            {
                return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound,
                    $"админ сотрудника c id {synchronizationCancel.WorkerId} не существует");
            }

            // Only Move, Income, Payroll and Pay can be cancelled; any other type fails, also with
            // the DataNotFound code. The service receives internal Ids, not ArticulIds.
            switch (transaction.TransactionType)
            {
                case PaymentTransactionType.Move:
                case PaymentTransactionType.Income:
                case PaymentTransactionType.Payroll:
                case PaymentTransactionType.Pay:
                    return await _transactionService.CancelTransaction(transaction.Id, adminWorker.Id);
                default:
                    return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound, "данный тип транзакции нельзя отменить");
            }
        }

        /// <summary>
        /// Returns the stored entity after its ArticulId has been set, so callers see the
        /// synchronization Id on it.
        /// </summary>
        public async Task<Result<AccountTransaction>> HandleCreateTransaction(SynchronizationTransaction synchronizationTransaction)
        {
            var adminWorker =
                await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).FirstOrDefaultAsync(x => x.ArticulId == synchronizationTransaction.WorkerId);
            if (adminWorker is null)
            {
                return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound,
                    $"админ сотрудника c id {synchronizationTransaction.WorkerId} не существует");
            }
            // A plain enum cast: a number with no matching member is not rejected here and reaches
            // the service unchanged.
            var transactionType = (PaymentTransactionType)synchronizationTransaction.TransactionType;

            PaymentTransactionCategoryItem category;
            // For Income the message's CategoryId is ignored and the first PostponedOrder category
            // is used; the failure message below still prints CategoryId in either branch.
            if (transactionType == PaymentTransactionType.Income)
            {
                category = await _dbContext.PaymentTransactionCategoryItems
                    .FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.PostponedOrder);
            }
            else
            {
                category = await _dbContext.PaymentTransactionCategoryItems
                    .FirstOrDefaultAsync(x => x.ArticulId == synchronizationTransaction.CategoryId);
            }

            if (category is null)
            {
                return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound, $"Категория транзакции не существует {synchronizationTransaction.CategoryId}");


            }
            // Stays null unless the message names a target account, giving a null ToAccountId in
            // the DTO.
            Account toAccount = null;
            var account =
                await _dbContext.Accounts.FirstOrDefaultAsync(x => x.ArticulId == synchronizationTransaction.AccountId);
            if (account is null)
            {
                return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound,
                    $"Счет  id:{synchronizationTransaction.AccountId} не существует");
            }
            // A supplied target account must exist. A null one means a transaction on the source
            // account only.
            if (synchronizationTransaction.ToAccountId != null)
            {
                toAccount = await _dbContext.Accounts
                    .FirstOrDefaultAsync(x => x.ArticulId == synchronizationTransaction.ToAccountId);
                if (toAccount is null)
                {
                    return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound,
                        $"Счет  id:{synchronizationTransaction.ToAccountId} не существует");
                }
            }

            var createDefaultTransaction = new CreateUpdateAccountTransactionDto()
            {
                TransactionType = transactionType,
                Amount = synchronizationTransaction.Amount,
                Comment = synchronizationTransaction.Comment,
                WorkerId = adminWorker.Id,
                PaymentTransactionCategoryItemId = category.Id,
                CreatedAt = synchronizationTransaction.TransactionDate,
                ToAccountId = toAccount?.Id,
                AccountId = account.Id
                
            };
            // A failed result is passed back unchanged, and no ArticulId is written.
            var result = await _transactionService.CreateDefaultTransaction(createDefaultTransaction);
            if (!result.IsSuccess)
            {
                return result;
            }
            // Reloads the entity by the internal Id the service returned. The context hands back
            // the same tracked instance if it already holds one. The ArticulId written here is
            // what the cancel and update handlers look up.
            var transaction =await _dbContext.AccountTransactions.FindAsync(result.Value.Id);
            transaction.ArticulId = synchronizationTransaction.Id;
            await _dbContext.SaveChangesAsync();
            return Result<AccountTransaction>.CreateSuccess(transaction);
        }
        /// <summary>
        /// Unlike cancellation, the worker is checked before the transaction, so when both are
        /// missing the worker error comes back.
        /// </summary>
        public async Task<Result> HandleUpdateShiftTransaction(SynchronizationShiftTransaction synchronizationShiftTransaction)
        {
            var adminWorker =
                await _dbContext.Workers.AsNoTracking().Where(x => !x.IsDeleted).FirstOrDefaultAsync(x => x.ArticulId == synchronizationShiftTransaction.WorkerId);
            if (adminWorker is null)
            {
                return Result<AccountTransaction>.CreateFail(ErrorCode.DataNotFound,
                    $"админ сотрудника c id {synchronizationShiftTransaction.WorkerId} не существует");
            }

            var transaction =
                await _dbContext.AccountTransactions.FirstOrDefaultAsync(x => x.ArticulId == synchronizationShiftTransaction.Id);
            if (transaction is null)
            {
                return Result.CreateFail(ErrorCode.DataNotFound, $"Транзакция {synchronizationShiftTransaction.Id} не существует");
            }
            // Only amount, comment, date, worker and the resolved internal Id are taken from the
            // message. The category Id is always sent as 0.
            var dto = new UpdateTransactionDto
            {
                Amount =  synchronizationShiftTransaction.Amount,
                Comment = synchronizationShiftTransaction.Comment,
                CreatedAt = synchronizationShiftTransaction.TransactionDate,
                Id = transaction.Id,
                WorkerId = adminWorker.Id,
                PaymentTransactionCategoryItemId = 0
                
                
            };
            // The update is delegated with the internal transaction Id, and its result is returned
            // as is.
            return await _transactionService.UpdateShfitTransaction(dto);
        }
    }
}
