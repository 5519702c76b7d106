/*
 * Turns pre-orders flagged NeedSync into synchronization DTOs, one batch at a time. A single query
 * loads up to BATCH_SIZE of them along with their items, prepayments, customer and address. Worker
 * and table ids are then resolved with one bulk query each, into dictionaries that the mapping
 * loop reads from memory. This method does not change NeedSync on the loaded records.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        /// <summary>
        /// Returns an empty sequence when nothing needs syncing, otherwise one PreOrderDto per
        /// loaded pre-order.
        /// </summary>
        public async Task<IEnumerable<IDto>> CreateDtoModelsToSendAsyncBatch()
        {
            // The Include chains bring the related rows in with the pre-orders, so mapping needs
            // no further queries; Take caps how many pre-orders are read per call.
            var preOrders = await _dbContext.PreOrders
                .Where(x => x.NeedSync)
                .Include(f => f.PreOrderItems)
                .ThenInclude(f => f.Product)
                .Include(x => x.PrePayments)
                .ThenInclude(x => x.PaymentMethod)
                .Include(f => f.Customer)
                .Include(f => f.CustomerAddress)
                .Take(BATCH_SIZE)
                .ToListAsync();
            // Returning early skips the worker and table lookups for an empty batch.
            if (!preOrders.Any()) return Enumerable.Empty<PreOrderDto>();
            // Nullable ids are filtered, so an order with WorkerId 5 and no CanceledWorkerId
            // contributes only 5.
            var workerIds = preOrders.SelectMany(o => new int?[] { o.WorkerId, o.CanceledWorkerId }).Where(id => id.HasValue).Select(id => id.Value);
            var workerIds2 = preOrders.SelectMany(o => o.PrePayments).SelectMany(p => new int?[] { p.WorkerId, p.CanceledWorkerId }).Where(id => id.HasValue).Select(id => id.Value);
            var workerIds3 = preOrders.SelectMany(o => o.PreOrderItems).Select(t => t.WorkerId);
            // Distinct merges repeats across orders, prepayments and items, and ToList gives the
            // worker query a fixed list to match against.
            var workerIdsList = workerIds.Concat(workerIds2).Concat(workerIds3).Distinct().ToList();
            // Maps worker Id to ArticulId; ids without a matching worker row are simply absent
            // from the dictionary.
            var workers = await _dbContext.Workers
                .Where(w => workerIdsList.Contains(w.Id))
                .Select(w => new { Id = w.Id, ArticulId = w.ArticulId })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            // The > 0 test also excludes null, so only positive table ids are looked up.
            var tablesIdList = preOrders.Where(t => t.TableModelId > 0 && t.TableModelId != null).Select(t => t.TableModelId.Value);
            // Keyed by table Id so each order's TableModelId can find its SyncId.
            var tablesSyncIds = await _dbContext.Tables
                .Where(t => tablesIdList.Contains((int)t.Id))
                .Select(t => new { SyncId = t.SyncId, Id = t.Id })
                .ToDictionaryAsync(t => t.Id, t => t.SyncId);

            var mappedOrders = new List<PreOrderDto>();
            foreach (var order in preOrders)
            {
                // A null CanceledWorkerId looks up key 0, but the HasValue check in the
                // initializer sets the DTO field to null anyway; unknown workers leave the out
                // values at their defaults.
                workers.TryGetValue(order.CanceledWorkerId ?? 0, out var tempO);
                workers.TryGetValue(order.WorkerId, out var tempO2);
                // PreOrderItems and PrePayments are lazy Select projections over already loaded
                // collections, evaluated whenever the DTO is enumerated; TableSyncId is null when
                // the order has no table or the table was not found.
                var temp = new PreOrderDto
                {
                    Comment = order.Comment,
                    CanceledWorkerId = order.CanceledWorkerId.HasValue ? tempO : null,
                    WorkerId = tempO2,
                    CreatedAt = order.CreatedAt,
                    DeliveryPrice = order.DeliveryPrice,
                    SyncId = order.SyncId,
                    CustomerAddress = order.CustomerAddress?.Address,
                    CustomerPhoneNumber = order.Customer?.PhoneNumber,
                    DeliveryPriceIncluded = order.DeliveryPriceIncluded,
                    DiscountAmount = order.DiscountAmount,
                    DiscountPercent = order.DiscountPercent,
                    DiscountTotal = order.DiscountTotal,
                    Id = order.Id,
                    OrderId = order.OrderId,
                    OrderType = (int)order.OrderType,
                    ReservedAt = order.ReservedAt,
                    ServicePercentage = order.ServicePercentage,
                    State = (int)order.State,
                    TableModelId = order.TableModelId,
                    TableSyncId = order.TableModelId != null && tablesSyncIds.TryGetValue(order.TableModelId.Value, out var tempGuid) ? tempGuid : null,
                    Total = order.Total,
                    WorkerShiftId = order.WorkerShiftId,
                    PreOrderItems = order.PreOrderItems.Select(o => new PreOrderItemDto
                    {
                        Id = o.Id,
                        Comment = o.Comment,
                        CreatedAt = o.CreatedAt,
                        DiscriminatorId = o.DiscriminatorId,
                        PreOrderId = o.PreOrderId,
                        PrintCount = o.PrintCount,
                        ProductId = o.ProductId,
                        Quantity = o.Quantity,
                        State = o.State,
                        SyncId = o.SyncId,
                        WorkerId = workers.TryGetValue(o.WorkerId, out var itemWorker) ? itemWorker : default
                    }),
                    PrePayments = order.PrePayments.Select(p => new PrePaymentDto
                    {
                        Id = p.Id,
                        PaymentMethod = p.PaymentMethod,
                        PrepaymentStatus = p.PrepaymentStatus,
                        PreorderId = p.PreorderId,
                        TotalPrepaymentsAmount = p.TotalPrepaymentsAmount,
                        CreatedAt = p.CreatedAt,
                    })

                };
                mappedOrders.Add(temp);
            }

            // The list of PreOrderDto is returned as IEnumerable<IDto>.
            return mappedOrders;
        }
    }
}
