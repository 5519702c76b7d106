/*
 * Pushes one marketplace group, with its categories, products, modifier groups and modifiers, to a
 * synchronization endpoint and stores the id it returns. SyncMP loads the group as a nested DTO
 * tree with GetDto and posts it as JSON through MakeRequest. Only when a positive id comes back
 * does MakeSynced write it to the group's ArticulId with a sync time. If the group is missing, the
 * status is not a success, or the body is blank, nothing is written.
 */
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Shared.DTO;
using MPProductDto = TelviDor.Shared.DTO.MPProductDto;

namespace TelviDor.WebApi.Services;

public class MPSynchronizationService : IMPSynchronizationService
{
    private readonly ILogger<MPSynchronizationService> _logger;
    private readonly TelviDorDbContext _dbContext;
    private readonly SynchronizationHttpClient _synchronizationHttpClient;

    public MPSynchronizationService(ILogger<MPSynchronizationService> logger, TelviDorDbContext dbContext, SynchronizationHttpClient synchronizationHttpClient)
    {
        _logger = logger;
        _dbContext = dbContext;
        _synchronizationHttpClient = synchronizationHttpClient;
    }

    public async Task SyncMP(int id)
    {
        // Null when no group has this id, and the sync stops there.
        var dto = await GetDto(id);

        if (dto == null)
        {
            return;
        }

        var articulIdFromSynced = await MakeRequest(dto);

        // MakeRequest returns 0 for a failed status or an empty body. Only a positive id is saved,
        // so a 0 or negative id leaves the group untouched.
        if (articulIdFromSynced > 0)
        {
            await MakeSynced(id, articulIdFromSynced);
        }
    }

    private async Task<MPGroupDto> GetDto(int id)
    {
        // The whole tree is projected in one query, and nothing is filtered on IsDeleted: deleted
        // categories, products, groups and modifiers are included with their flag copied. Product
        // and modifier ProductId values come from the related Product's ArticulId. The Id filter
        // is applied to the projected DTO.
        var dto = await _dbContext.MarketPlaceGroups
            .Select(t => new MPGroupDto()
            {
                Id = t.Id, IsDeleted = t.IsDeleted, Title = t.Title, Hash = t.Hash, Categories = t.Categories.Select(category => new MPCategoryDto()
                    {
                        Title = category.Title,
                        Id = category.Id,
                        InSale = category.InSale,
                        MarketPlaceGroupId = category.MarketPlaceGroupId,
                        Priority = category.Priority,
                        IsDeleted = category.IsDeleted,
                        Products = category.Products.Select(product => new MPProductDto()
                        {
                            Priority = product.Priority, InSale = product.InSale, Id = product.Id, CategoryId = product.MarketPlaceCategoryId, IsComboOrIsParent = product.IsComboOrIsParent, Price = product.Price, Title = product.Title, ProductId = product.Product.ArticulId,IsDeleted = product.IsDeleted,
                            Groups = product.MarketPlaceModifierGroups.Select(group => new MPProductModifierGroupDto()
                            {
                                Title = group.Title,
                                Id = group.Id,
                                MarketPlaceProductId = group.MarketPlaceProductId,
                                Priority = group.Priority,
                                IsDeleted = group.IsDeleted,
                                Modifiers = group.MarketPlaceModifiers.Select( modifiers => new MPProductModifierDto()
                                {
                                    Priority = modifiers.Priority,
                                    Id = modifiers.Id,
                                    Price= modifiers.Price,
                                    ProductId = modifiers.Product.ArticulId,
                                    Title = modifiers.Title,
                                    MarketPlaceModifierGroupId = modifiers.MarketPlaceModifierGroupId,
                                    IsDeleted = modifiers.IsDeleted,
                                })
                            })
                        })
                    })
            })
            .FirstOrDefaultAsync(x => x.Id == id);

        return dto;
    }

    private async Task<int> MakeRequest(MPGroupDto mPGroupDto)
    {
        // Newtonsoft serializes the full nested tree built by GetDto.
        var json = JsonConvert.SerializeObject(mPGroupDto);

        var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

        // The target address is read from the DTO's Url, which GetDto does not assign itself.
        var response = await _synchronizationHttpClient.PostAsync(mPGroupDto.Url, httpContent);

        if (response.IsSuccessStatusCode)
        {
            var responseContent = await response.Content.ReadAsStringAsync();

            if (!string.IsNullOrWhiteSpace(responseContent))
            {
                // The response body is read as an MPGroupDto, and only its Id is used as the
                // synced id.
                var articulId = JsonConvert.DeserializeObject<MPGroupDto>(responseContent);

                return articulId.Id;
            }
        }

        return 0;
    }

    private async Task MakeSynced(int groupId, int articulId)
    {
        // FindAsync returns a tracked entity, so the assignments below are persisted by
        // SaveChangesAsync.
        var entity = await _dbContext.MarketPlaceGroups.FindAsync(groupId);

        entity.ArticulId = articulId;
        // Uses the server's local time, not UTC.
        entity.LastSyncedAt = DateTime.Now;

        await _dbContext.SaveChangesAsync();
    }
}
