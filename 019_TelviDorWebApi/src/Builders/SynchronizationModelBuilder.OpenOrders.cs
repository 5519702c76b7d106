/*
 * Gathers open orders for synchronization. It loads every Order whose status is neither Completed
 * nor Canceled and passes the list to the V2 mapper, whose OrderDto results are returned as IDto
 * items.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure;
using TelviDor.Shared.Extensions;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;



namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        private async Task<IEnumerable<IDto>> BuildOrderItems()
        {
            // The status filter is part of the EF query, so it is translated into the database
            // query; ToListAsync then loads every open order into memory before mapping.
            var orders = await _dbContext.Set<Order>()
                .Where(o => o.OrderStatus != OrderStatus.Completed && o.OrderStatus != OrderStatus.Canceled)
                .ToListAsync();

            return await _synchronizationBuilderV2.MapOrders(orders);
        }
    }
}
