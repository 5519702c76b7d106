using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System.ComponentModel.DataAnnotations;
using Telvidor.Application.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Memory;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        [HttpGet("table/{tableId}/child")]
        public async Task<IEnumerable<TableModelDTO>> GetActiveTablesForWorkerAll(int tableId)
        {
            var workerQuery = _dbContext.Workers.AsNoTracking();

            // Closed equal to DateTime.MinValue marks an open order; OrderType 0 restricts this to
            // dine-in orders on the given table. TableModelId.Value cannot be null here because
            // the filter matches it to tableId.
            var orders = await _dbContext.Orders.Where(z => z.Closed == DateTime.MinValue && z.TableModelId == tableId && z.OrderType == 0).Select(o => new TableModelDTO()
            {
                HallId = o.TableModel.HallId,
                Created = o.Created,
                Printed = o.ChequePrinted,

                OrderId = o.Id,
                TableModelId = o.TableModelId.Value,
                Total = o.Total,
                WorkerCreatedId = o.WorkerCreateId,

                OrderNumber = o.OrderNumber,
                TableTitle = o.TableModel.Title,
                HasOrder = true,
                GuestIdentity = o.OrderItems.Any() ? o.OrderItems.Select(t => t.GuestIdentity).First() : 0,
                IsChildOrder = true,
                WaiterId = o.WaiterId,
                WorkerFIO = o.WaiterId.HasValue ? workerQuery.FirstOrDefault(w => w.Id == o.WaiterId).Name : "",
                Comment = o.Comment,
                ExternalName = o.ExternalName,
                ExternalOrderType = o.ExternalOrder,
                HasService = o.HasService
            }).ToListAsync();

            // The service item is loaded one order at a time after the main query, so a table with
            // N serviced orders costs N extra round trips.
            foreach (var order in orders)
            {
                if (order.HasService)
                    order.Service = await _dbContext.GetOrderServiceItem(order.OrderId);
            }

            return orders;
        }

#if false // another program (ApplicationSetting.CurrentHall, WorkerInHallModels, TakeAwaySettings, OrderTypes); OrderController.TakeAwayAndDeliverLists.cs serves GetTakeAwayOrders
        [NonAction]
        public async Task<List<TakeAwayOrderDTO>> GetTakeAwayOrders(OrderTypes orderType)
        {
            // This runs synchronously and is materialized so that Contains below becomes an IN
            // list in SQL.
            var workersIdList = _dbContext.WorkerInHallModels
                .Where(w => w.HallId == ApplicationSetting.CurrentHall.ID)
                .Select(w => w.WorkerId)
                .ToList();

            // An order whose WorkerCreateId is null maps to 0, so it is kept only if a worker with
            // Id 0 is assigned to the current hall. Only orders whose pickup falls on the server's
            // local current date are returned.
            var orders = _dbContext.Orders
                .Where(order => order.OrderType == orderType &&
                                order.Closed == DateTime.MinValue &&
                                order.PickupTime.Date == DateTime.Today.Date && workersIdList.Contains(order.WorkerCreateId ?? 0));

            var takeAwayOrders = await orders
                .Select(o => new TakeAwayOrderDTO()
                {
                    OrderId = o.Id,
                    OrderType = o.OrderType,
                    OrderNumber = o.OrderNumber,
                    WorkerCreatedId = o.WorkerCreateId,
                    Created = o.Created,
                    WaiterId = o.WaiterId,
                    Comment = o.Comment,
                    ExternalName = o.ExternalName,
                    ExternalOrderType = o.ExternalOrder,
                    PaymentType = o.PaymentType,
                    PickupTime = o.PickupTime,
                    Total = (decimal)o.Total,
                    Paid = o.Paid,
                    HasDiscount = o.HasDiscount,
                    DiscountAmount = o.DiscountAmount,
                    TakeAwayOrderState = o.OrderState,
                    Printed = o.ChequePrinted,
                }).ToListAsync();

            // Only orders that came from an external source get a ClientId.
            var clientOrders = takeAwayOrders.Where(t => t.ExternalOrderType != ExternalOrderType.None).ToList();
            var clientOrderIds = clientOrders.Select(c => c.OrderId).ToList();

            var clientIds = await _dbContext.ExternalOrders
                .Where(e => clientOrderIds.Contains(e.OrderId))
                .ToDictionaryAsync(p => p.OrderId, p => p.ClientId);

            foreach (var order in clientOrders)
            {
                // Every order with a non-None external type needs a matching ExternalOrders row; a
                // missing one throws KeyNotFoundException, and a duplicate OrderId throws while
                // building the dictionary.
                order.ClientId = clientIds[order.OrderId];
            }

            // When no settings row exists, preparation time is 0. For order types other than
            // ToTake and Delivery it stays unset.
            var takeAwaySettings = await _dbContext.TakeAwaySettings.FirstOrDefaultAsync();

            if (orderType == OrderTypes.ToTake)
                foreach (var takeAway in takeAwayOrders)
                {
                    takeAway.PreparationTime = takeAwaySettings?.TakeAwayPreparationTime ?? 0;
                }
            else if (orderType == OrderTypes.Delivery)
            {
                foreach (var takeAway in takeAwayOrders)
                {
                    takeAway.PreparationTime = takeAwaySettings?.DeliveryPreparationTime ?? 0;
                }
            }

            return takeAwayOrders;
        }
#endif
    }
}
