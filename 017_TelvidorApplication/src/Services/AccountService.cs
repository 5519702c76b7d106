/*
 * Creates, lists, updates and soft-deletes accounts through the database context, saving each
 * write at once. Titles are trimmed and must be unique among non-deleted accounts, so a deleted
 * account's title can be reused. The listing and updates both skip deleted and hidden accounts. An
 * update can rename any account but cannot change a main account's type.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public class AccountService : IAccountService
    {
        private readonly TelviDorDbContext _dbContext;
        public AccountService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        public async Task<Result> CreateAccount(AccountDto accountDto)
        {
            // The trim also changes the caller's DTO. The uniqueness check then compares trimmed
            // text, so "Cash " collides with an existing "Cash".
            accountDto.Title = accountDto.Title.Trim();
            if (await _dbContext.Accounts.AnyAsync(t => t.Title == accountDto.Title && !t.IsDeleted))
            {
                return Result.CreateFail(Constants.TitleUniqueConstraint);
            }
            // New accounts are never main, and their balance is left at its default until the
            // recalculation sets it.
            var acc = new Account
            {
                Type = accountDto.Type,
                IsMain = false,
                Title = accountDto.Title
            };
            _dbContext.Accounts.Add(acc);
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        public async Task<List<AccountDto>> GetAccounts()
        {
            // Filtering, projection to DTOs and title ordering all run in the database.
            var accounts = await _dbContext.Accounts.Where(x => !x.IsDeleted && !x.HidenAccount)
                .Select(f => new AccountDto
                {
                    Balance = f.Balance,
                    Id = f.Id,
                    IsMain = f.IsMain,
                    StartingBalance = f.StartingBalance,
                    Title = f.Title,
                    Type = f.Type
                })
                .OrderBy(x => x.Title)
                .ToListAsync();
            return accounts;
        }

        public async Task<Result> SoftDelete(int accountId)
        {
            var account = await _dbContext.Accounts.FindAsync(accountId);
            // The row stays in the table. Only the flag changes, which hides it from the listing
            // and frees its title.
            account.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        public async Task<Result> UpdateAccount(AccountDto accountDto)
        {
            var account = await _dbContext.Accounts.FindAsync(accountDto.Id);
            // Deleted or hidden accounts cannot be changed through this method.
            if (account.IsDeleted || account.HidenAccount)
            {
                return Result.CreateFail("Account is deleted or hiden");
            }
            accountDto.Title = accountDto.Title.Trim();
            // The account being edited is excluded from the check, so saving it under its current
            // title passes.
            if (await _dbContext.Accounts.AnyAsync(t => t.Title == accountDto.Title && account.Id != t.Id && !t.IsDeleted))
            {
                return Result.CreateFail(Constants.TitleUniqueConstraint);
            }
            account.Title = accountDto.Title;
            // A main account keeps its type, while its title still changes.
            if (!account.IsMain)
            {
                account.Type = accountDto.Type;
            }
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }
    }
}
