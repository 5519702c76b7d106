using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static System.DateTime;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Events;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;


namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Assigns the requested orders to one courier, stamps the delivery start, tells the call
        /// centre, notifies other connected clients and texts each customer who has a phone number.
        /// </summary>
        [HttpPut("attach-courier")]
        public async Task<IActionResult> AttachOrdersToCourier(AttachingOrderToCourierRequest request)
        {
            var orders = await _dbContext.Orders.AsNoTracking().Where(t => request.OrderIds.Contains(t.Id))
                .Include(t => t.Courier)
                .Include(t => t.Customer)
                .ToListAsync();

            var courier = await _dbContext.Workers.AsNoTracking()
                .Select(t => new
                {
                    t.Id,
                    t.ArticulId,
                    t.Name,
                    CarPlateNumber = t.Courier.CarPlateNumber,
                    CarTittle = t.Courier.CarTittle
                }).FirstOrDefaultAsync(x => x.Id == request.CourierId);

            if (courier == null) return BadRequest(Result.CreateFail(Constants.SomethingWentWrong));
            var courierArticulId = courier.ArticulId;

            // An ArticulId of zero marks a record the call centre does not know yet, so stored
            // data is pushed first and the orders are reloaded to get their new ids. An offline
            // server has no cloud and no call centre: it attaches the courier locally only.
            var offline = _applicationStateProvider.SynchronizationType == TelviDor.Shared.Enumerations.SynchronizationType.Offline;
            if (!offline && (orders.Any(t => t.ArticulId == 0) ||
                courierArticulId == 0 ))
            {
                var response = await _synchronizationSender.SendAllStoredData();
                if (response is not {IsSuccess: true}) return BadRequest(response ?? Result.CreateFail(Constants.SomethingWentWrong));

                // This reload is tracked and does not include Courier, unlike the first query.
                orders = await _dbContext.Orders.Where(t => request.OrderIds.Contains(t.Id))
                    .Include(t => t.Customer)
                    .ToListAsync();

                courierArticulId = await _dbContext.Workers.Where(t => t.Id == courier.Id).Select(t => t.ArticulId).FirstAsync();
            }

            // Any order whose delivery already ended rejects the whole request before anything is
            // changed.
            foreach (var order in orders)
                if (order.DeliverEnd != MinValue)
                    return BadRequest(Result.CreateFail(Constants.DeliverEndTimeAlreadySet));

            foreach (var order in orders)
            {
                order.CourierId = courier.Id;
                order.DeliverStart = Now;
                // Needed because the first load may be untracked; setting Modified makes
                // SaveChangesAsync write every column of the order.
                _dbContext.Entry(order).State = EntityState.Modified;
            }

            // The call centre is told before saving, so a failure there returns BadRequest and
            // leaves the local database unchanged.
            if (!offline)
            {
                var assignOrderResult = await _callCenterOrderHandler.AssignOrder(
                    orders.Select(t => t.ArticulId),
                    courierArticulId, Now);

                if (!assignOrderResult.IsSuccess) return BadRequest(assignOrderResult);
            }

            await _dbContext.SaveChangesAsync();

            var courierAssignedEvent = new CourierAssignedEvent
            {
                CourierId = courier.Id,
                CourierName = courier.Name,
                OrdersIdList = request.OrderIds
            };

            // The caller passes its own SignalR connection id in this header so it is not sent the
            // event it caused; without the header every client gets it.
            if (Request.Headers.TryGetValue("connection-id", out var connectionId))
                await _hubContext.Clients
                    .AllExcept(connectionId)
                    .SendAsync("CourierAssigned", courierAssignedEvent);
            else
                await _hubContext.Clients
                    .All.SendAsync("CourierAssigned", courierAssignedEvent);

            foreach (var order in orders)
            {
                if (string.IsNullOrWhiteSpace(order.Customer?.PhoneNumber))
                    continue;

                var templateArgs = new Dictionary<string, string>
                {
                    {"OrderNumber", order.OrderNumber},
                    {"Total", System.Math.Truncate(order.Total).ToString("0")},
                    {"CourierName", courier.Name},
                };

                if (courier != null)
                {
                    // Car fields fall back to "-" when Sanitize gives null.
                    templateArgs["CarTitle"] = Sanitize(courier.CarTittle) ?? "-";
                    templateArgs["CarPlateNumber"] = Sanitize(courier.CarPlateNumber) ?? "-";
                }

                // The plus sign is stripped, so "+15550100" is sent as "15550100".
                _smsService.SendTemplateInBackground(SmsTemplateType.OrderReceived,
                    order.Customer.PhoneNumber.Replace("+", ""),
                    templateArgs,
                    GetWorkerIdFromRequestHeader(), order.Id);
            }

            return Ok(Result.Success);
        }

#if false // other version (CallCenterOrderDto.ArticulId/DateCalled/..., DbSet Couriers, _senderOrderRepository); nothing calls it
        [NonAction]
        public async Task<PaginationObjectWithTotal<CallCenterOrderDto>> GetCourierOrdersListPagination(int courierId, int currentPage, int pageSize)
        {
            // Only orders that have started delivery but not finished; all matching rows are
            // loaded and paged in memory.
            var ordersWithTotal = (await _dbContext.Orders.AsNoTracking().Where(t => t.CourierId == courierId && ((t.DeliverStart.HasValue && t.DeliverEnd == null)))
                .ToListAsync()).Select(order => new CallCenterOrderDto
                {
                    ArticulId = order.ArticulId,
                    Id = order.Id,
                    DateCalled = order.DateCalled,
                    DateTime = order.DateTime,
                    Delivery = order.Delivery,
                    DeliveryPrice = order.DeliveryPrice,
                    WorkerId = order.WorkerId,
                    SubTotal = order.SubTotal,
                    Total = order.Total,
                    CreditTerminal = order.CreditTerminal,
                    OrderNumber = order.OrderNumber,
                    OrderType = order.OrderType,
                    DeliverStart = order.DeliverStart,
                    DeliverEnd = order.DeliverEnd,
                    QrOrderId = order.QrOrderId,
                    HallId = order.HallId,
                    TableId = order.TableId,
                    TableName = order.TableName,
                    Cash = order.Cash,
                    CourierId = order.CourierId
                }).ToList();

            // Total comes from the courier's stored TotalOrder, not from the count of orders
            // listed here, and is zero when the courier is not found.
            var total = await _dbContext.Couriers.Where(t => t.Id == courierId).Select(t => t.TotalOrder).FirstOrDefaultAsync();

            var paginationObjectWithTotal = new PaginationObjectWithTotal<CallCenterOrderDto>();
            var page = ordersWithTotal.GetPage(currentPage, pageSize);
            paginationObjectWithTotal.CurrentPage = page.CurrentPage;
            paginationObjectWithTotal.Items = page.Items;
            paginationObjectWithTotal.PageSize = page.PageSize;
            paginationObjectWithTotal.Total = total;
            // Count of orders still waiting for a courier as of now, shown next to the page.
            paginationObjectWithTotal.TotalCourierToQueue =
                await _senderOrderRepository.GetTotalProductsWithoutCourier(DateTime.Now);

            return paginationObjectWithTotal;
        }
#endif
    }
}
