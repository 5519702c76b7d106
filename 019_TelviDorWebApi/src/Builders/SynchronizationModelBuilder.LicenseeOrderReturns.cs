/*
 * Builds the order-return part of the synchronization data. It reads every order-return row
 * without change tracking and loads three id-keyed lookups: licensee mappings, location mappings
 * and POS names. It then projects each row into an OrderReturnDto that carries both the stored ids
 * and their looked-up values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain;
using TelviDor.Domain.Allocations;
using TelviDor.Domain.Entities;
using TelviDor.Domain.ValueObjects;
using TelviDor.Infrastructure.Services;
using TelviDor.Synchronization.Api.Contracts.Data;
using TelviDor.Synchronization.Api.Contracts.Enums;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.Synchronization.Api.Contracts.Serialization;
using TelviDor.Synchronization.Api.Contracts.DataDate.Response;
using TelviDor.VCR;
using TelviDor.WebApi.Extensions;
using Telvidor.Application.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ResourceRootType = TelviDor.Domain.Enums.ResourceRootType;
using VersionService = TelviDor.Infrastructure.Services.VersionService;

using MenuItemType = TelviDor.Synchronization.Api.Contracts.Enums.MenuItemType;
using OrderReturnDto = TelviDor.Synchronization.Api.Contracts.Models.V2.OrderReturnDto;
using MealTimeWorkingHoursMenuItemsDto = TelviDor.Synchronization.Api.Contracts.Models.V2.MealTimeWorkingHoursMenuItemsDto;
using DeliveryChargeOffersDto = TelviDor.Synchronization.Api.Contracts.Models.V2.DeliveryChargeOffersDto;
using DeliveryAreaViewDto = TelviDor.Synchronization.Api.Contracts.Models.V2.DeliveryAreaViewDto;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        public async Task<IEnumerable<TelviDor.Synchronization.Api.Contracts.Models.V2.IDto>> BuildOrderReturns()
        {
            // Loads the whole table into memory in one query; no-tracking fits because the rows
            // are only read and projected.
            var orderReturns = await OrderReturnRepository.TableNoTracking.ToListAsync();

            // Returning early skips the three lookup queries, and callers get an empty list rather
            // than null.
            if (!orderReturns.Any())
                return new List<TelviDor.Synchronization.Api.Contracts.Models.V2.IDto>();

            // Each lookup is loaded once, so the projection below does in-memory dictionary reads
            // instead of one query per row.
            Dictionary<int, int> licensees = await GetLicenseeMappings();
            Dictionary<int, int> locations = await GetLocationMappings();
            Dictionary<int, string> posList = await GetPosNames();

            // Every LicenseeId, LocationId and PosId must exist in its dictionary, otherwise the
            // indexer throws KeyNotFoundException and the whole build fails. For example, a row
            // with LicenseeId 7 gets Licensee = licensees[7] and LicenseeId = 7.
            var orderReturnsDto = orderReturns
                .Select(x => new OrderReturnDto()
                {
                    Id = x.Id,
                    Description = x.Description,
                    Sku = x.Sku,
                    Licensee = licensees[x.LicenseeId],
                    LicenseeId = x.LicenseeId,
                    Location = locations[x.LocationId],
                    LocationId = x.LocationId,
                    ItemId = x.ItemId,
                    Pos = posList[x.PosId],
                    PosId = x.PosId
                })
                .ToList();

            // ToList above has already run every lookup, so any missing-key exception surfaces
            // before this return.
            return orderReturnsDto;
        }
    }
}
