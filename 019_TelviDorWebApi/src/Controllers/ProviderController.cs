/*
 * Serves HTTP endpoints for providers through the EF Core context. It lists and pages non-deleted
 * providers, creates, edits and soft-deletes them, records payments to them and cancels those
 * payments, and reports their incomes, outgoing payments and a debit-credit statement for a date
 * range. The stored provider balance is shared state between the payment actions: MakePayment
 * lowers the provider and account balances, and CancelTransaction raises both by the same amount.
 * Payments are tied to a provider through TransactionModelType.Provider plus TransactionModelId,
 * and the listing and report queries filter on both. The debit-credit report rebuilds balances
 * from finished incomes and active payments rather than reading the stored balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Every action reads and writes through the one injected context, and each write path ends in
    /// a single SaveChangesAsync, so all changes made by an action are saved together.
    /// </summary>
    public class ProviderController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        public ProviderController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet("all")]
        public async Task<IEnumerable<ProviderDto>> GetAllProviders()
        {
            // Returns every non-deleted provider, unpaged and with no search filter; setting
            // IsDeleted in DeleteProvider is what hides a provider here.
            return await _dbContext.Providers
                .Where(x => !x.IsDeleted)
                .Select(x => new ProviderDto()
                {
                    Balance = x.Balance,
                    Id = x.Id,
                    OrganizationName = x.OrganizationName,
                    PhoneNumber = x.PhoneNumber,
                    ProviderName = x.Name
                }).ToListAsync();
        }

        [HttpGet]
        public async Task<PaginationObject<ProviderDto>> GetProviders(int currentPage, int pageSize, string searchingString)
        {
            // Soft-deleted providers are excluded before the search and the count, so ItemsCount
            // describes the same rows that are paged.
            var query = _dbContext.Providers.Where(x => !x.IsDeleted);

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // The search text is wrapped in % so it matches anywhere in the name,
                // case-insensitively; % or _ typed by the caller also act as LIKE wildcards.
                query = query.Where(x => EF.Functions.ILike(x.Name, $"%{searchingString}%"));
            }

            var provider = query.Select(x => new ProviderDto()
            {
                Balance = x.Balance,
                Id = x.Id,
                PhoneNumber = x.PhoneNumber,
                ProviderName = x.Name,
                OrganizationName = x.OrganizationName
            });

            // The count runs on the unordered, unpaged query, while the page is ordered by name
            // and skips (currentPage - 1) * pageSize rows, so pages start at 1: currentPage 3 with
            // pageSize 20 returns rows 41 to 60.
            return new PaginationObject<ProviderDto>()
            {
                ItemsCount = await provider.CountAsync(),
                Items = await provider.OrderBy(x =>x.ProviderName).Skip((currentPage - 1)*pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };
        }

        [HttpPost]
        public async Task<IActionResult> CreateProvider(ProviderDto providerDto)
        {
            // Any balance sent in the request is overwritten: a new provider starts at zero, and
            // in this class only payments and their cancellation change it.
            var provider = providerDto.Map();
            provider.CreatedAt = DateTime.Now;
            provider.Balance = 0;
            _dbContext.Providers.Add(provider);

            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateProvider(ProviderDto providerDto)
        {
            // The lookup does not filter on IsDeleted, so a soft-deleted provider is still found
            // and edited.
            var provider = await _dbContext.Providers.FirstOrDefaultAsync(x => x.Id == providerDto.Id);

            if (provider == null)
            {
                return NotFound(Result.Fail);
            }

            // Only name, organization and phone are copied; Balance from the DTO is not, so
            // balances change only through payments.
            provider.Name = providerDto.ProviderName;
            provider.OrganizationName = providerDto.OrganizationName;
            provider.PhoneNumber = providerDto.PhoneNumber;

            // Update marks every column of the tracked entity as modified, so the save writes the
            // full row rather than just these three fields.
            _dbContext.Providers.Update(provider);

            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteProvider(int id)
        {
            var provider = await _dbContext.Providers.FirstOrDefaultAsync(x => x.Id == id);

            if (provider == null)
            {
                return NotFound(Result.Fail);
            }

            // Soft delete: the row, its incomes and its transactions stay, and the provider only
            // drops out of the two listings; deleting the same id again still returns success.
            provider.IsDeleted = true;

            _dbContext.Providers.Update(provider);

            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpGet("{providerId}/transactions/outcome")]
        public async Task<IEnumerable<ProviderPaymentTransactionDto>> GetProviderPaymentTransactions([FromRoute] int providerId, DateTime fromDate, DateTime toDate)
        {
            // Both ends of the date range are inclusive. Cancelled payments are returned too, with
            // their State, unlike the debit-credit report, which keeps only active ones.
            return await _dbContext.AccountTransactions.Where(t => t.TransactionDate >= fromDate && t.TransactionDate <= toDate &&
                                                  t.TransactionModelId == providerId &&
                                                  t.TransactionModelType == TransactionModelType.Provider)
                    .Select(x => new ProviderPaymentTransactionDto()
                    {
                        Amount = x.Amount,
                        CreatedAt = x.TransactionDate,
                        Id = x.Id,
                        WorkerName = x.Worker.Name,
                        Account = x.Account.Title,
                        Comment = x.Comment,
                        State = x.State
                    })
                .OrderByDescending(x=>x.CreatedAt)
                .ToListAsync();
        }

        [HttpGet("{providerId}/transactions/income")]
        public async Task<IEnumerable<ProviderIncomeDto>> GetProviderIncomes([FromRoute] int providerId, DateTime fromDate, DateTime toDate)
        {
            // Amount is computed in the query as price times received quantity summed over the
            // income's items, for incomes of any status: items 2 × 50 and 3 × 10 give 130.
            return await _dbContext.Incomes.Where(t => t.Created >= fromDate && t.Created <= toDate && t.ProviderId == providerId)
                .Select(x => new ProviderIncomeDto()
                {
                    Amount = x.IncomeItems.Sum(f => f.Price * f.IncomedQuantity),
                    IncomeId = x.Id,
                    IncomeDate = x.Created,
                    Status = x.IncomeStatus,
                    Warehouse = x.Warehouse.Title
                }).OrderByDescending(x=>x.IncomeDate)
                .ToListAsync();
        }

        /// <summary>
        /// Pays a provider from an account: the payment is kept as an account transaction of the
        /// provider (category "settlements with providers") and both balances go down by the
        /// amount, which CancelTransaction gives back. Answers the provider with its new balance.
        /// </summary>
        [HttpPost("transaction")]
        public async Task<IActionResult> MakePayment(ProviderPaymentDto providerPaymentDto)
        {
            var provider = await _dbContext.Providers.FirstOrDefaultAsync(x => x.Id == providerPaymentDto.ProviderId);
            var account = await _dbContext.Accounts.FirstOrDefaultAsync(x => x.Id == providerPaymentDto.AccountId);
            // The category is the first item of type Debts, and the new transaction links to it by
            // id.
            var category = await _dbContext.PaymentTransactionCategoryItems
                .FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.Debts);

            // TransactionDate comes from the request and is what the listings and the report
            // filter on; CreatedAt only records when the payment was entered.
            _dbContext.AccountTransactions.Add(new AccountTransaction
            {
                Amount = providerPaymentDto.Amount,
                Comment = providerPaymentDto.Comment,
                CreatedAt = DateTime.Now,
                TransactionDate = providerPaymentDto.Date,
                State = TransactionState.Active,
                TransactionType = PaymentTransactionType.Outcome,
                PaymentTransactionCategoryItemId = category.Id,
                WorkerId = GetWorkerIdFromRequestHeader(),
                AccountId = account.Id,
                TransactionModelType = TransactionModelType.Provider,
                TransactionModelId = provider.Id
            });
            // The amount is subtracted as given: paying 500 to a provider with balance 1200 from
            // an account holding 3000 leaves 700 and 2500. Both are saved with the new transaction
            // in one SaveChangesAsync.
            provider.Balance -= providerPaymentDto.Amount;
            account.Balance -= providerPaymentDto.Amount;

            await _dbContext.SaveChangesAsync();

            // Built from the tracked entity after saving, so Balance is the already reduced value.
            return Ok(Result<ProviderDto>.CreateSuccess(new ProviderDto
            {
                Balance = provider.Balance,
                Id = provider.Id,
                OrganizationName = provider.OrganizationName,
                PhoneNumber = provider.PhoneNumber,
                ProviderName = provider.Name
            }));
        }

        [HttpPut("transaction/{id}/cancel")]
        public async Task<IActionResult> CancelTransaction(int id)
        {
            // The transaction is found by id alone; its AccountId and TransactionModelId then
            // select the account and provider to refund.
            var accountTransaction = await _dbContext.AccountTransactions.FirstOrDefaultAsync(x => x.Id == id);

            if (accountTransaction == null)
            {
                return NotFound(Result.Fail);
            }

            // Rejecting a transaction that is already cancelled keeps the refund from being
            // applied to both balances twice.
            if (accountTransaction.State == TransactionState.Canceled)
            {
                return BadRequest(Result.CreateFail(Constants.EntityCanceled));
            }

            accountTransaction.CanceledAt = DateTime.Now;
            accountTransaction.CanceledWorkerId = GetWorkerIdFromRequestHeader();
            accountTransaction.State = TransactionState.Canceled;

            var account = await _dbContext.Accounts.FirstOrDefaultAsync(t => t.Id == accountTransaction.AccountId);
            var provider = await _dbContext.Providers.FirstOrDefaultAsync(x => x.Id == accountTransaction.TransactionModelId);

            // Adds back exactly what MakePayment subtracted, so the 700 and 2500 above return to
            // 1200 and 3000; this is saved together with the state change.
            provider.Balance += accountTransaction.Amount;
            account.Balance += accountTransaction.Amount;

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpGet("{providerId}/debit-credit")]
        public async Task<ProviderDebitCreditData> GenerateProviderDebitCredit([FromRoute] int providerId, DateTime fromDate, DateTime toDate)
        {
            // Debit side: finished incomes from this provider inside the inclusive range, each
            // valued at the sum of quantity times price over its items.
            var incomeTransactions = await _dbContext.Incomes.Where(t => t.IncomeStatus == IncomeStatus.FINISHED)
                .Where(t => t.Created >= fromDate && t.Created <= toDate && t.ProviderId == providerId)
                .Select(t => new ProviderDebitCreditTransaction
                {
                    Debit = t.IncomeItems.Sum(f => f.IncomedQuantity * f.Price),
                    TransactionId = t.Id,
                    Date = t.Created
                }).ToListAsync();

            // Credit side: active payments to this provider in the same range; cancelled payments
            // are left out of both the rows and the totals.
            var otherTransactions = await _dbContext.AccountTransactions
                .Where(t => t.TransactionDate >= fromDate && t.TransactionDate <= toDate &&
                                           t.TransactionModelId == providerId &&
                                           t.TransactionModelType == TransactionModelType.Provider)
                .Where(x => x.State == TransactionState.Active)
                .Select(x => new ProviderDebitCreditTransaction()
                {
                    Credit = x.Amount,
                    TransactionId = x.Id,
                    Date = x.TransactionDate
                }).ToListAsync();

            // Net movement inside the range, debits minus credits: incomes of 1000 and payments of
            // 400 give 600.
            var beforeBalance = incomeTransactions.Sum(f => f.Debit) - otherTransactions.Sum(f => f.Credit);

            var incomeItems = _dbContext.IncomeItems.Where(f => f.Income.IncomeStatus == IncomeStatus.FINISHED);
            // The opening figures apply the same rules strictly before fromDate, so a record dated
            // exactly fromDate falls only inside the range.
            var incomesTillNow = await incomeItems.Where(f => f.Income.Created < fromDate && f.Income.ProviderId == providerId).SumAsync(f => f.IncomedQuantity * f.Price);

            var otherTransactionsTillNow = await _dbContext.AccountTransactions.Where(f =>
                f.TransactionModelId == providerId &&
                f.TransactionModelType == TransactionModelType.Provider &&
                f.TransactionDate < fromDate &&
                f.State == TransactionState.Active).SumAsync(f => f.Amount);

            // Opening balance, for example 5000 of earlier incomes minus 3000 of earlier payments
            // gives 2000, and adding the 600 above makes the closing balance 2600.
            var balanceTillNow = incomesTillNow - otherTransactionsTillNow;

            // Payments and incomes are merged into one list sorted by date, with each row setting
            // only Debit or Credit. Provider carries the stored Balance, which is separate from
            // these computed figures; an unknown id leaves Provider null.
            return new ProviderDebitCreditData()
            {
                BalanceBefore = balanceTillNow,
                BalanceAfter = balanceTillNow + beforeBalance,

                Transactions = otherTransactions.Concat(incomeTransactions).OrderBy(f => f.Date),
                Provider = await _dbContext.Providers.Select( f => new ProviderDto()
                {
                    Balance = f.Balance,
                    Id = f.Id,
                    OrganizationName = f.OrganizationName,
                    PhoneNumber = f.PhoneNumber,
                    ProviderName = f.Name
                }).FirstOrDefaultAsync(t => t.Id == providerId),
                Credit = otherTransactions.Sum(f => f.Credit),
                Debit = incomeTransactions.Sum(f => f.Debit)
            };

        }
    }
}
