/*
 * Builds two order lists for other controller code: open delivery orders with creator and courier
 * names, and one page of call-centre orders. Delivery orders are projected to DeliverOrderDTO
 * inside the database query, passed with the application settings row to OrderAndSort, and then
 * materialised. A second query loads the workers whose ids appear as creator or courier, and their
 * names are written into the DTOs in memory. The call-centre list is sorted newest first and
 * returned as one page plus a count of all call-centre orders. Both methods are marked NonAction,
 * so they are reached only by direct calls and not by routing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Data.Schedule.Interface;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Entities.DTO.BaseDTO;
using TelviDor.Domain.Extentions;
using TelviDor.Shared.Constants;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using OrderType = TelviDor.Domain.Enumerations.OrderType;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        #region DeliverOrders

        /// <summary>
        /// Returns the open delivery orders after OrderAndSort, each with WorkerFIO and CourierName
        /// set where the matching worker row exists; for an id with no worker row the name stays
        /// unset.
        /// </summary>
        [NonAction]
        public async Task<List<DeliverOrderDTO>> GetDeliverOrders()
        {
            // Open orders are those whose Closed value is still DateTime.MinValue. A delivery in
            // Runned status stays listed only when ArticulId is zero or less.
            var orders = from o in _dbContext.Orders
                .Where(x => x.Closed == DateTime.MinValue)
                .Where(x => x.OrderType == OrderType.Deliver)
                .Where(x => x.ArticulId <= 0 || x.OrderStatus != Domain.Entities.OrderStatus.Runned)
                select new DeliverOrderDTO
                {
                    // Orders without an address or customer get an empty string, and orders
                    // without a DeliveryDetail get a null DeliveryAggregator.
                    Created = o.Created,
                    OrderId = o.Id,
                    OrderNumber = o.OrderNumber,
                    Total = o.Total,
                    Address = o.CustomerAddress == null ? string.Empty : o.CustomerAddress.Address,
                    PhoneNumber = o.Customer == null ? string.Empty : o.Customer.PhoneNumber,
                    ArticulId = o.ArticulId,
                    DeliveryPrice = o.DeliverPrice,
                    WorkerCreatedId = o.WorkerCreateId,
                    ExternalOrderType = o.ExternalOrder,
                    ExternalName = o.ExternalName,
                    ExternalPaymentStatus = o.ExternalPaymentStatus,
                    CourierId = o.CourierId,
                    Printed = o.ChequePrinted,
                    DeliveryAggregator = o.DeliveryDetail != null
                        ? new DeliveryAggregatorStageDto(
                            o.DeliveryDetail.Stage,
                            o.DeliveryDetail.AggregatorType,
                            o.DeliveryDetail.ExternalDisplayId)
                        : null,
                    Status = o.OrderStatus
                };
            // The settings row may be absent, so OrderAndSort receives null in that case.
            var applicationSettingsData = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            // Names are filled only after OrderAndSort has run and the rows are in memory, so the
            // worker lookup covers just the orders actually returned.
            var lst = await OrderAndSort(orders, applicationSettingsData).ToListAsync();

            // Creator and courier ids go into one list so the names come back in a single query; a
            // worker holding both roles is matched once per role.
            var wIdList = lst
                    .Where(t => t.WorkerCreatedId.HasValue)
                    .Select(t => t.WorkerCreatedId.Value)
                    .ToList()
                    .Concat(lst
                        .Where(t => t.CourierId.HasValue)
                        .Select(t => t.CourierId.Value)
                        .ToList());

            // The dictionary is keyed by worker id, so ids missing from Workers simply leave the
            // name unset rather than failing.
            var workerModel = await _dbContext.Workers.Where(w => wIdList.Contains(w.Id))
                .ToDictionaryAsync(t => t.Id, dto => dto.Name);
            
            // The DTOs are changed in place, and the same list instance is returned.
            foreach (var key in lst)
            {
                if (key.WorkerCreatedId.HasValue)
                {
                    if (workerModel.TryGetValue(key.WorkerCreatedId.Value, out var value))
                    {
                        key.WorkerFIO = value;
                    }
                }
            
                if (key.CourierId.HasValue)
                {
                    if (workerModel.TryGetValue(key.CourierId.Value, out var v))
                    {
                        key.CourierName = v;
                    }
                }
            }

            return lst;
        }


        #endregion

        #region CallCenter

        /// <summary>
        /// currentPage is 1-based: the pre-decrement in Skip turns page 1 into a skip of 0, and
        /// page 3 with size 20 into a skip of 40.
        /// </summary>
        [NonAction]
        public async Task<PaginationObject<CallCenterOrderDto>> GetCallCenterOrders(int currentPage, int pageSize)
        {
            // Newest first, so a new order moves the rows of later pages one step down.
            var orders = from o in _dbContext.Orders
                .Where(x => x.OrderSource == CommandConstants.CallCenter)
                         orderby o.Created descending
                         select new CallCenterOrderDto
                         {
                             // DeliveryPrice is filled only for delivery orders and is null for
                             // every other order type.
                             Created = o.Created,
                             OrderId = o.Id,
                             OrderNumber = o.OrderNumber,
                             Total = o.Total,
                             Address = o.CustomerAddress == null ? string.Empty : o.CustomerAddress.Address,
                             PhoneNumber = o.Customer == null ? string.Empty : o.Customer.PhoneNumber,
                             ArticulId = o.ArticulId,
                             DeliveryPrice = o.OrderType == Domain.Enumerations.OrderType.Deliver ? o.DeliverPrice : (decimal?)null,
                             WorkerCreatedId = o.WorkerCreateId,
                             OrderType = o.OrderType,
                             CourierId = o.CourierId,
                             ChequePrinted = o.ChequePrinted,
                             OrderStatus = o.OrderStatus
                         };

            // RowCount counts every call-centre order in its own query, independent of the page,
            // so a client can derive the page count; 45 orders with size 20 give three pages.
            var pg = new PaginationObject<CallCenterOrderDto>()
            {
                Rows = await orders.Skip(--currentPage * pageSize).Take(pageSize).ToListAsync(),
                RowCount = await _dbContext.Orders.Where(x => x.OrderSource == CommandConstants.CallCenter).CountAsync()
            };

            return pg;
        }

        #endregion
    }
}
