/*
 * Reads one batch of account transaction history rows still flagged for synchronization and turns
 * them into DTOs. It gathers the distinct worker, category, account and linked transaction ids
 * from the batch. It then loads id-to-ArticulId lookups for workers, categories and accounts, and
 * an id-to-SyncId lookup for linked transactions, with one query per table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;

#nullable enable

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        public async Task<IEnumerable<IDto>> BuildTransactions()
        {
            // Takes at most BATCH_SIZE flagged rows; no ordering is given, so which rows form the
            // batch is left to the database.
            var transactions = await _dbContext.AccountTransactionHistories
                .Where(f => f.NeedSync)
                .Take(BATCH_SIZE).ToListAsync();

            // An empty batch returns at once, so none of the lookup queries run.
            if (!transactions.Any())
                return Enumerable.Empty<AccountTransactionHistoryDto>();

            // Creating and updating worker ids share one list with nulls dropped, so a row with
            // WorkerId 5 and WorkerUpdatedId 5 adds 5 once.
            var workerIds = transactions
                .SelectMany(t => new[] { t.WorkerId, t.WorkerUpdatedId })
                .Where(id => id.HasValue)
                .Select(id => id.Value)
                .Distinct().ToList();

            var categoryIds = transactions
                .Select(t => t.PaymentTransactionCategoryItemId)
                .Distinct().ToList();

            var accountIds = transactions
                .Select(t => t.AccountId)
                .Distinct().ToList();

            var workers = await _dbContext.Workers
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new { w.Id, w.ArticulId })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            var categories = await _dbContext.PaymentTransactionCategoryItems
                .Where(c => categoryIds.Contains(c.Id))
                .Select(c => new { c.Id, c.ArticulId })
                .ToDictionaryAsync(c => c.Id, c => c.ArticulId);

            var accounts = await _dbContext.Accounts
                .Where(a => accountIds.Contains(a.Id))
                .Select(a => new { a.Id, a.ArticulId })
                .ToDictionaryAsync(a => a.Id, a => a.ArticulId);

            var relatedTransactionsIdList = transactions
                .Select(t => t.AccountTransactionId)
                .Where(t => t.HasValue)
                .Select(t => t!.Value);
            var relatedTransactions = await _dbContext.AccountTransactions
                .Where(t => relatedTransactionsIdList.Contains(t.Id))
                .Select(t => new { t.Id, t.SyncId })
                .ToDictionaryAsync(t => t.Id, t => t.SyncId);

            // The Select is lazy: each row is mapped only when the result is enumerated, and
            // mapped again on every later enumeration.
            return transactions.Select(t => t.MapAccountTransactionHistory());
        }
    }
}
