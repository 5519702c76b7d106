/*
 * Serves the lists of open take-away and delivery orders. Each action keeps orders of one type
 * whose Closed still equals DateTime.MinValue and whose status is not Abort, and projects them to
 * a DTO inside the database query. It passes that query and the first application setting row to
 * OrderAndSort before running it. A second query then loads the names of the workers who created
 * the returned orders, and each DTO takes its name from that map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using Telvidor.Application.Contract;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Order = TelviDor.Domain.Entities.Order;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// The action answers both a POST at its own name and a GET at the kebab-case route, and
        /// both run the same body.
        /// </summary>
        [HttpPost(nameof(GetTakeAwayOrders))]
        [HttpGet("active-take-away-orders")]
        public async Task<List<TakeAwayOrderDTO>> GetTakeAwayOrders()
        {
            List<int> workersIdList;
            
            // The projection is part of the query, so only these columns are read. Customer is
            // touched only when CustomerId has a value; otherwise the phone number is null.
            var query = _dbContext.Orders
                .Where(x => x.Closed == DateTime.MinValue && x.OrderType == OrderType.TakeAway && x.OrderStatus != OrderStatus.Abort)
                .Select(x => new TakeAwayOrderDTO {
                    Created = x.Created,
                    OrderId = x.Id,
                    OrderNumber = x.OrderNumber,
                    Total = x.Total,
                    IsReady = x.IsOrderReady,
                    WorkerCreatedId = x.WorkerCreateId,
                    ExternalName = x.ExternalName,
                    ExternalOrderType = x.ExternalOrder,
                    ExternalPaymentStatus = x.ExternalPaymentStatus,
                    Printed = x.ChequePrinted,
                    Status = x.OrderStatus,
                    CustomerPhoneNumber = x.CustomerId.HasValue ? x.Customer.PhoneNumber : null
                });

            // FirstOrDefaultAsync gives null when the settings table is empty, and that null is
            // passed on to OrderAndSort as it is.
            var appSettings = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            // OrderAndSort returns a query that has not run yet, so the list comes back in
            // whatever order it adds.
            var res = await OrderAndSort(query, appSettings).ToListAsync();
            
            // Ids are taken from the loaded list, so only workers who appear in it are fetched.
            // Orders with no creator are skipped, and a repeated id just repeats in the Contains
            // list.
            workersIdList = res.Where(t => t.WorkerCreatedId.HasValue).Select(t => t.WorkerCreatedId.Value).ToList();
            // All names come from one query rather than one per order. For example, ten orders
            // made by two workers give a dictionary of two entries.
            var workerDictionary = await _dbContext.Workers
                .Where(w => workersIdList.Contains(w.Id))
                .ToDictionaryAsync(t => t.Id, t => t.Name);

            foreach (var t in res)
            {
                if (t.WorkerCreatedId != null)
                {
                    // A creator id with no matching worker row leaves WorkerFIO at its default,
                    // and the order stays in the list.
                    if (workerDictionary.TryGetValue(t.WorkerCreatedId.Value, out var fio))
                    {
                        t.WorkerFIO = fio;
                    }
                }
            }
            return res;
        }
        
        /// <summary>
        /// Follows the same flow as GetTakeAwayOrders, with Deliver in place of TakeAway and
        /// DeliverOrderDTO as the result.
        /// </summary>
        [HttpPost(nameof(GetDeliverOrders))]
        [HttpGet("active-deliver-orders")]
        public async Task<List<DeliverOrderDTO>> GetDeliverOrders()
        {
            IEnumerable<int> wIdList;
            
            var query = _dbContext.Orders
                .Where(x => x.Closed == DateTime.MinValue && x.OrderType == OrderType.Deliver && x.OrderStatus != OrderStatus.Abort)
                .Select(x => new DeliverOrderDTO
                {
                    Created = x.Created,
                    OrderId = x.Id,
                    OrderNumber = x.OrderNumber,
                    Total = x.Total,
                    IsReady = x.IsOrderReady,
                    WorkerCreatedId = x.WorkerCreateId,
                    ExternalName = x.ExternalName,
                    ExternalOrderType = x.ExternalOrder,
                    ExternalPaymentStatus = x.ExternalPaymentStatus,
                    Printed = x.ChequePrinted,
                    Status = x.OrderStatus,
                    CustomerPhoneNumber = x.CustomerId.HasValue ? x.Customer.PhoneNumber : null
                });
            var appSettings = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            var res = await OrderAndSort(query, appSettings).ToListAsync();
            
            // ToList builds the id list once, so the worker query below reads a fixed list rather
            // than walking res again.
            wIdList = res.Where(t => t.WorkerCreatedId.HasValue).Select(t => t.WorkerCreatedId.Value).ToList();
            var workerDictionary = await _dbContext.Workers
                .Where(w => wIdList.Contains(w.Id))
                .ToDictionaryAsync(t => t.Id, t => t.Name);
            
            foreach (var t in res)
            {
                if (t.WorkerCreatedId != null)
                {
                    if (workerDictionary.TryGetValue(t.WorkerCreatedId.Value, out var fio))
                    {
                        t.WorkerFIO = fio;
                    }
                }
            }
            return res;
        }
    }
}
