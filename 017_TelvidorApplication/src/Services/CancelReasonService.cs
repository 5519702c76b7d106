/*
 * Creates, edits, soft-deletes and lists cancel reasons through the EF Core context. Create and
 * update copy the same DTO fields onto the entity. Delete only sets IsDeleted, and GetAll returns
 * the unflagged reasons with the linked account's title.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services;

public class CancelReasonService(TelviDorDbContext dbContext) : ICancelReasonService
{

    public async Task CreateReason(CreateOrUpdateDeleteReasonDto dto)
    {
        CancelReason reason = new()
        {
            IsActive = dto.IsActive,
            RequiresComment = dto.RequireComment,
            ShouldWriteOffStock = dto.ShouldWriteOffStock,
            Title = dto.Title,
            AccountId = dto.AccountId
        };

        dbContext.CancelReasons.Add(reason);
        await dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Each listed field is overwritten from the DTO, even with false or null values, and the
    /// tracked entity is then saved.
    /// </summary>
    public async Task UpdateReason(int id, CreateOrUpdateDeleteReasonDto dto)
    {
        var existedReason = await dbContext.CancelReasons.FirstOrDefaultAsync(t => t.Id == id);

        existedReason.IsActive = dto.IsActive;
        existedReason.RequiresComment = dto.RequireComment;
        existedReason.ShouldWriteOffStock = dto.ShouldWriteOffStock;
        existedReason.Title = dto.Title;
        existedReason.AccountId = dto.AccountId;
        await dbContext.SaveChangesAsync();
    }

    public async Task DeleteReason(int id)
    {
        // The row is kept and only marked, and GetAll filters it out.
        var reason = await dbContext.CancelReasons.FirstOrDefaultAsync(t => t.Id == id);

        reason.IsDeleted = true;
        await dbContext.SaveChangesAsync();
    }

    public async Task<IEnumerable<GetCancelReasonDisplayDto>> GetAll()
    {
        // The projection runs as one database query, with AccountName read through the Account
        // navigation.
        return await dbContext.CancelReasons.Where(t => !t.IsDeleted).Select(t =>
        new GetCancelReasonDisplayDto()
        {
            IsActive = t.IsActive,
            Title = t.Title,
            Id = t.Id,
            RequireComment = t.RequiresComment,
            ShouldWriteOffStock = t.ShouldWriteOffStock,
            AccountId = t.AccountId,
            AccountName = t.Account.Title
        }).ToListAsync();
    }
}
