/*
 * Recomputes every account's stored balance from its successful transactions and saves the result.
 * The database computes two per-account sums: the signed net of transactions recorded against the
 * account, and the total of transfers and collections sent to it. Each loaded account's balance
 * becomes the sum of the two. All changes are saved in one call at the end.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class AccountBalanceService : IAccountBalanceService
    {
        private readonly TelviDorDbContext _dbContext;

        public AccountBalanceService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task RecalculateAccountBalances()
        {
            var accounts = await _dbContext.Accounts.ToListAsync();

            // Net per source account: income-type amounts are added and all other types
            // subtracted. Corrections and transactions with no account are left out. This query
            // keeps the context's default filters, unlike the transfer query below.
            var incomes = await _dbContext.AccountTransactions
                .Where(t => t.TransactionType != PaymentTransactionType.Correction)
                .Where(t => t.AccountId != null)
                .Where(t => t.State == TransactionState.Success)
                .GroupBy(t => t.AccountId!.Value)
                .Select(g => new {
                    AccountId = g.Key,
                    Balance = g.Sum(t => AccountTransaction.IncomeTransactions.Contains(t.TransactionType) ? t.Amount : -t.Amount)
                })
            .ToDictionaryAsync(x => x.AccountId, x => x.Balance);

            // IgnoreQueryFilters makes incoming transfers count even where the context's global
            // filters would hide the transaction, so money moved in still lands on the target
            // account; an encashment (collection) lands on the collection account the same way.
            var transferIncomes = await _dbContext.AccountTransactions.IgnoreQueryFilters()
                .Where(t => t.ToAccountId != null)
                .Where(t => t.State == TransactionState.Success)
                .Where(t => t.TransactionType == PaymentTransactionType.Transfer || t.TransactionType == PaymentTransactionType.Collection)
                .GroupBy(t => t.ToAccountId!.Value)
                .Select(g => new {
                    AccountId = g.Key,
                    Balance = g.Sum(t => t.Amount)
                })
                .ToDictionaryAsync(x => x.AccountId, x => x.Balance);

            // An account absent from a dictionary gets 0 from GetValueOrDefault, so an account
            // with no transactions ends at 0. Example: income 700 and expense 200 give 500, plus a
            // 100 transfer in gives 600.
            foreach (var a in accounts)
            {
                var incomeB = incomes.GetValueOrDefault(a.Id);
                var transferB = transferIncomes.GetValueOrDefault(a.Id);
                var b = incomeB + transferB;
                // Only balances that differ from the computed value are reassigned.
                if (a.Balance != b)
                {
                    a.Balance = b;
                }
            }

            // A single save writes every reassigned balance together.
            await _dbContext.SaveChangesAsync();
        }

    }
}
