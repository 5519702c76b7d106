using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        [HttpGet("hallOrders")]
        [HttpGet("active-hall-orders")]
        public async Task<IEnumerable<HallOrderDTO>> GetHallOrdersAsync()
        {
            // An open order is one whose Closed still equals DateTime.MinValue; only hall orders
            // are listed.
            var ordersQuery = _dbContext.Orders
                .Where(x => x.Closed == DateTime.MinValue)
                .Where(x => x.OrderType == OrderType.Hall)
                .Select(x => new HallOrderDTO
                {
                    Created = x.Created,
                    OrderId = x.Id,
                    OrderNumber = x.OrderNumber,
                    Total = x.Total,
                    IsReady = x.IsOrderReady,
                    WorkerCreatedId = x.WorkerCreateId,
                    ExternalName = x.ExternalName,
                    ExternalOrderType = x.ExternalOrder,
                    Printed = x.ChequePrinted,
                    ExternalPaymentStatus = x.ExternalPaymentStatus
                });

            // With no settings row this is null, and OrderAndSort receives null as it stands.
            ApplicationSetting setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();

            // Sorting is applied to the query before it runs, so ordering happens in the database.
            List<HallOrderDTO> orders = await OrderAndSort(ordersQuery, setting).ToListAsync();

            // Orders without a creating worker are left out, so the lookup query only gets real
            // ids.
            var workersIdList = orders
                .Where(t => t.WorkerCreatedId.HasValue)
                .Select(t => t.WorkerCreatedId.Value)
                .ToList();

            // Looks up all creator names in one query instead of one per order; an id with no
            // matching worker is simply not in the dictionary.
            Dictionary<int, string> workers = await _dbContext.Workers
                .Where(w => workersIdList.Contains(w.Id))
                .ToDictionaryAsync(t => t.Id, t => t.Name);

            foreach (var order in orders)
            {
                if (order.WorkerCreatedId.HasValue)
                {
                    // An order whose creator is missing from Workers keeps WorkerFIO unset rather
                    // than failing.
                    if (workers.TryGetValue(order.WorkerCreatedId.Value, out var workerName))
                    {
                        order.WorkerFIO = workerName;
                    }
                }
            }

            return orders;
        }

#if false // another version (DishOnOrderedProductNoActive, OrderedProducts, DishesOnOrders, ComplexesOnDish, GetNotReadyOrder.UncoockedProducts); no client calls it
        /// <summary>
        /// Uses POST so the list of uncooked dish ids can travel in the body; an empty list matches
        /// nothing and returns an empty result.
        /// </summary>
        [HttpPost("notReadyListAfterLeftingDate")]
        public async Task<IEnumerable<OrderedProductDto>> GetNotReadyNowProductsAfterLeavingDateTimeAsync(
            GetNotReadyOrder getNotReadyOrder)
        {
            List<OrderedProductDto> products;

            // Cutoff is midnight three days back, not now minus 72 hours: a request at 15:00 on
            // the 10th keeps products created from 00:00 on the 7th.
            var lastNDays = DateTime.Now.Date.AddDays(-3);

            // Union removes rows that are identical in every selected field, so a product matched
            // by both branches is returned once. The first branch covers plain dishes and the
            // second covers complex items, which additionally must have a ComplexesOnDish row for
            // doens.DishId.
            products = await ((from doens in _dbContext.DishOnOrderedProductNoActive
                               join ordProduct in _dbContext.OrderedProducts on doens.OrderedProductId equals
                                   ordProduct.Id
                               join dishOnOrder in _dbContext.DishesOnOrders on doens.DishOnOrderId equals
                                   dishOnOrder.Id
                               join order in _dbContext.Orders on ordProduct.OrderId equals order.Id
                               where order.Closed == DateTime.MinValue
                                     && doens.IsDish
                                     && getNotReadyOrder.UncoockedProducts.Contains(dishOnOrder.DishId)
                                     && ordProduct.Created >= lastNDays
                                     && doens.DishIsCooked == false
                                     && (doens.DishOnOrdIsActive == false ||
                                         dishOnOrder.PortionAmount == 0 ||
                                         dishOnOrder.StopList ||
                                         dishOnOrder.Canceled != DateTime.MinValue)
                               select new OrderedProductDto
                               {
                                   // Both branches must project the same fields in the same order
                                   // for Union to translate.
                                   OrderId = order.Id,
                                   Confirmed = order.Confirmed,
                                   Created = ordProduct.Created,
                                   Name = dishOnOrder.DishName,
                                   OrderedProductId = doens.OrderedProductId,
                                   Id = doens.Id
                               })
                .Union(from doens in _dbContext.DishOnOrderedProductNoActive
                       join ordProduct in _dbContext.OrderedProducts on doens.OrderedProductId equals
                           ordProduct.Id
                       join dishOnOrder in _dbContext.DishesOnOrders on doens.DishOnOrderId equals
                           dishOnOrder.Id
                       join order in _dbContext.Orders on ordProduct.OrderId equals order.Id
                       join complexOnDish in _dbContext.ComplexesOnDish on doens.DishId equals
                           complexOnDish.ComplexId
                       where order.Closed == DateTime.MinValue
                             && !doens.IsDish
                             && getNotReadyOrder.UncoockedProducts.Contains(dishOnOrder.DishId)
                             && ordProduct.Created >= lastNDays
                             && doens.DishIsCooked == false
                             && (doens.DishOnOrdIsActive == false ||
                                 dishOnOrder.PortionAmount == 0 ||
                                 dishOnOrder.StopList ||
                                 dishOnOrder.Canceled != DateTime.MinValue)
                       select new OrderedProductDto
                       {
                           OrderId = order.Id,
                           Confirmed = order.Confirmed,
                           Created = ordProduct.Created,
                           Name = dishOnOrder.DishName,
                           OrderedProductId = doens.OrderedProductId,
                           Id = doens.Id
                       }))
                .ToListAsync();

            return products;
        }
#endif
    }
}
