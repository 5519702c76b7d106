/*
 * Builds one batch of account-transaction DTOs for synchronization. GetDtos loads at most
 * BATCH_SIZE transactions flagged NeedSync. It then collects the distinct worker-shift, worker,
 * account, category, prepayment and order-return ids they reference, and queries each table once
 * for an id-to-SyncId or id-to-ArticulId map. Each loaded transaction is then mapped to a DTO
 * through CreateDto.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        /// <summary>
        /// Returns an empty sequence when no transaction needs syncing, so the id gathering and
        /// lookup queries run only for a non-empty batch.
        /// </summary>
        public async Task<IEnumerable<IDto>> GetDtos()
        {
            // Take with no OrderBy leaves the choice of rows in a batch to the database.
            var syncTransactions = await _dbContext.AccountTransactions
                .Where(f => f.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();

            if (syncTransactions.Any())
            {
                // Both shift references are flattened and nulls dropped, e.g. transactions (5,
                // null) and (5, 7) give [5, 7].
                int[] workerShiftsIdList = syncTransactions
                    .SelectMany(t => new int?[] { t.FromWorkerShiftId, t.WorkerShiftId })
                    .Where(t => t.HasValue).Select(t => t.Value).Distinct().ToArray();

                // This query is only composed here; it runs when ToDictionaryAsync awaits it
                // below, with the id array translated into an IN list.
                var workerShifts = _dbContext.WorkerShifts
                    .Where(t => workerShiftsIdList.Contains(t.Id))
                    .Select(t => new
                    {
                        Id = t.Id,
                        SyncId = t.SyncId
                    });

                Dictionary<int, Guid?> workerShiftsSyncs = await workerShifts
                    .ToDictionaryAsync(t => t.Id,
                        t => t.SyncId);

                // Up to three worker references per transaction are merged into one list so a
                // single query covers them all.
                List<int> workerIds = syncTransactions.SelectMany(t =>
                    new int?[] { t.WorkerId, t.WorkerUpdatedId, t.CanceledWorkerId })
                    .Where(id => id.HasValue).Select(id => id.Value).Distinct().ToList();

                List<int> accountIds = syncTransactions
                    .SelectMany(t => new int?[] { t.AccountId, t.ToAccountId })
                    .Where(id => id.HasValue).Select(id => id.Value).Distinct().ToList();

                // The category id is used as is: no null filtering happens here, unlike the other
                // id lists.
                List<int> categoryIds = syncTransactions.Select(t => t.PaymentTransactionCategoryItemId).Distinct()
                    .ToList();

                Dictionary<int, int> workers = await _dbContext.Workers
                    .Where(w => workerIds.Contains(w.Id))
                    .Select(w => new
                    {
                        Id = w.Id,
                        ArticulId = w.ArticulId
                    })
                    .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

                Dictionary<int, int> accounts = await _dbContext.Accounts
                    .Where(a => accountIds.Contains(a.Id))
                    .Select(a => new
                    {
                        Id = a.Id,
                        ArticulId = a.ArticulId
                    })
                    .ToDictionaryAsync(a => a.Id, a => a.ArticulId);

                Dictionary<int, int> categories = await _dbContext.PaymentTransactionCategoryItems
                    .Where(c => categoryIds.Contains(c.Id))
                    .Select(c => new
                    {
                        Id = c.Id,
                        ArticulId = c.ArticulId
                    })
                    .ToDictionaryAsync(c => c.Id, c => c.ArticulId);

                // TransactionModelId is nullable and nulls are kept, so the array can be non-empty
                // even when it holds only nulls.
                int?[] prePaymentsId = syncTransactions.Where(t => t.TransactionModelType == TransactionModelType.PrePayment)
                    .Select(t => t.TransactionModelId).ToArray();
                int?[] orderReturnsId = syncTransactions.Where(t => t.TransactionModelType == TransactionModelType.OrderReturn)
                    .Select(t => t.TransactionModelId).ToArray();

                // The query is skipped for an empty id array and an empty map is used instead.
                Dictionary<int, Guid?> prepayments = prePaymentsId.Any()
                    ? await _dbContext.PrePayments
                        .Where(t => prePaymentsId.Contains(t.Id))
                        .Select(t => new
                        {
                            Id = t.Id,
                            SyncId = t.SyncId
                        }).ToDictionaryAsync(t => t.Id, t => t.SyncId)
                    : new Dictionary<int, Guid?>();

                // This map's values are non-nullable Guids, unlike the prepayment map.
                Dictionary<int, Guid> orderReturns = orderReturnsId.Any()
                    ? await _dbContext.OrderReturnPayments
                        .Where(t => orderReturnsId.Contains(t.Id))
                        .Select(t => new
                        {
                            Id = t.Id,
                            SyncId = t.SyncId
                        })
                        .ToDictionaryAsync(t => t.Id, t => t.SyncId)
                    : new Dictionary<int, Guid>();
                
                // Select is deferred, so CreateDto runs for each transaction only when the caller
                // enumerates the result.
                return syncTransactions.Select(this.CreateDto);
            }

            return Enumerable.Empty<AccountTransactionDto>();
        }

        /// <summary>
        /// Delegates the whole mapping to the MapAccountTransaction extension and passes none of
        /// the lookup maps.
        /// </summary>
        private AccountTransactionDto CreateDto(AccountTransaction accountTransaction)
        {
            return accountTransaction.MapAccountTransaction();
        }
    }
}
