/*
 * Gathers every order return flagged as needing synchronization and turns each into an
 * OrderReturnDto whose internal foreign keys are swapped for external identifiers (ArticulId or
 * GuidId). The method first loads the returns with their lines, ingredient lines and payment, then
 * loads lookup dictionaries keyed by internal id, and only then builds the DTOs in memory. Because
 * each lookup is filled before the loop, building a DTO runs no further queries. When nothing
 * needs syncing, the method returns an empty list.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.VCR;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        public async Task<IEnumerable<IDto>> BuildOrderReturns()
        {
            // ThenInclude loads IngredientWarehouse, which the ingredient id collection below and
            // the IngredientId mapping read. Without it those accesses would find no loaded
            // navigation.
            var orderReturns = await _dbContext.OrderReturns
                                               .Include(x => x.OrderReturnIngredientLines).ThenInclude(x => x.IngredientWarehouse)
                                               .Include(x => x.OrderReturnPayment)
                                               .Include(x => x.OrderReturnLines)
                                               .Where(x => x.NeedSync)
                                               .ToListAsync();

            var result = new List<OrderReturnDto>();

            // Nullable cancel and create worker ids are combined and nulls dropped, so one query
            // serves both roles. Duplicate ids only repeat values in the Contains list.
            var workersId = orderReturns.SelectMany(t => new int?[]{ t.CanceledById, t.CreatedById }).Where(id => id.HasValue).Select(id => id.Value).ToArray();
            var ordersIdList = orderReturns.Select(t => t.OrderId).ToArray();
            var productsIdList = orderReturns.SelectMany(t => t.OrderReturnLines).Select(t => t.ProductId).ToArray();
            var ingredientsIdList = orderReturns.SelectMany(t => t.OrderReturnIngredientLines).Select(t => t.IngredientWarehouse.IngredientId).ToArray();

            // Each lookup query returns only Id and ArticulId and maps internal id to external id.
            // Filtering by the collected ids keeps the result to the rows this batch refers to.
            var workers = await _dbContext
                    .Workers
                    .AsNoTracking()
                    .Where(t => workersId.Contains(t.Id))
                    .Select(t => new { t.Id, t.ArticulId })
                    .ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            var orders = await _dbContext
                    .Orders
                    .Where(t => ordersIdList.Contains(t.Id))
                    .Select(t => new { t.Id, t.ArticulId })
                    .ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            // Payment methods are loaded whole, without an id filter, and mapped to their GuidId.
            var paymentMethodGuids = await _dbContext
                    .PaymentMethods
                    .Select(t => new { t.Id, t.GuidId })
                    .ToDictionaryAsync(t => t.Id, t => t.GuidId);

            var warehouses = await _dbContext
                    .Warehouses
                    .Select(t => new { t.Id, t.ArticulId })
                    .ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            var products = await _dbContext
                    .Products
                    .Where(t => productsIdList.Contains(t.Id))
                    .Select(t => new { t.Id, t.ArticulId }).ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            var ingredients = await _dbContext
                    .Ingredients
                    .Where(t => ingredientsIdList.Contains(t.Id))
                    .Select(t => new { t.Id, t.ArticulId })
                    .ToDictionaryAsync(t => t.Id, t => t.ArticulId);

            foreach (var orderReturn in orderReturns)
            {
                // When CanceledById is null, GetValueOrDefault gives 0 and the lookup result is
                // set aside below. For example, a null CanceledById leads to a lookup of 0, and
                // the HasValue check then sets the DTO field to null.
                workers.TryGetValue(orderReturn.CanceledById.GetValueOrDefault(), out var canceledById);

                // A creator id that has no worker row leaves createdById at its default value
                // instead of throwing.
                workers.TryGetValue(orderReturn.CreatedById, out var createdById);

                // Unlike the worker lookups, the order, payment method, product and ingredient
                // lookups use the indexer. That indexer throws KeyNotFoundException when a
                // referenced row is missing from its dictionary.
                var orderReturnDto = new OrderReturnDto
                {
                    Id = orderReturn.Id,
                    CanceledById = orderReturn.CanceledById.HasValue ? canceledById : null,
                    CreatedById = createdById,
                    CanceledDate = orderReturn.CanceledDate,
                    OrderId = orders[orderReturn.OrderId],
                    Reason = orderReturn.Reason,
                    ReturnDate = orderReturn.ReturnDate,
                    Status = (int)orderReturn.Status,
                    WorkerShiftId = orderReturn.WorkerShiftId,
                    SyncId = orderReturn.SyncId,
                    ReturnToWarehouse = orderReturn.ReturnToWarehouse,
                    OrderReturnPayment = orderReturn.OrderReturnPayment == null ? null : new OrderReturnPaymentDto
                    {
                        SyncId = orderReturn.OrderReturnPayment.SyncId,
                        Amount = orderReturn.OrderReturnPayment.Amount,
                        GuidId = paymentMethodGuids[orderReturn.OrderReturnPayment.PaymentMethodId],
                    },
                    OrderReturnLines = orderReturn.OrderReturnLines.Select(l => new OrderReturnLineDto
                    {
                        Quantity = l.Quantity,
                        FinalPrice = l.FinalPrice,
                        IsFree = l.IsFree,
                        ProductPrice = l.ProductPrice,
                        ProductSellingPrice = l.ProductSellingPrice,
                        ProductId = products[l.ProductId],
                        ProductSizePriceId = l.ProductSizePriceId,
                        SerialNumber = l.SerialNumber,
                        SyncId = l.SyncId,
                    }),
                    OrderReturnIngredientLines = orderReturn.OrderReturnIngredientLines.Select(l => new OrderReturnIngredientLineDto
                    {
                        Loss = l.Loss,
                        Quantity = l.Quantity,
                        IngredientId = ingredients[l.IngredientWarehouse.IngredientId],
                        CostPrice = l.CostPrice
                    })
                };

                // Results come out in the order the returns query produced them.
                result.Add(orderReturnDto);
            }

            return result;
        }
    }
}
