/*
 * Returns one page of online orders that have an articul, an assigned courier and no worker shift,
 * after the OnlyPayed filter, optionally narrowed to one courier. One IQueryable projection is
 * built, then run three times: for the newest-first page, the sum of totals and the count, so the
 * total and count cover every matching order rather than only the page.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Data.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Domain.Entities.Common;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;
using TelviDor.Domain.Entities;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        [HttpGet("unpayment-courier-order-list")]
        public async Task<PaginationObjectWithTotal<CallCenterOrderDTO>> GetActiveOrdersWithCourier(int currentPage,
            int pageSize, int courierId)
        {
            // Nothing runs yet; the query stays deferred until awaited below, which lets the
            // courier filter be appended afterwards.
            var orders = _dbContext.Orders
                .Where(x => x.OrderType == OrderType.Online)
                .Where(x => x.ArticulId > 0)
                .Where(x => x.CourierId != null)
                .Where(x => !x.WorkerShiftId.HasValue)
                .OnlyPayed()
                .Select(x => new CallCenterOrderDTO()
                {
                    Created = x.Created,
                    OrderId = x.Id,
                    OrderNumber = x.OrderNumber,
                    Total = x.Total,
                    CustomerAddress = x.CustomerAddress.Address,
                    CustomerPhoneNumber = x.Customer.PhoneNumber,
                    ArticulId = x.ArticulId,
                    OrderStatus = x.OrderStatus,
                    FoodPointId = x.FoodPointId,
                    CourierId = x.CourierId,
                    CourierName = x.Courier.Name,
                    DeliverEnd = x.DeliverEnd,
                    DeliverStart = x.DeliverStart,
                });

            // A courierId of 0 means no courier filter.
            if (courierId != default)
                orders = orders.Where(x => x.CourierId == courierId);

            // The page number starts at 1: currentPage 3 with pageSize 20 skips 40 rows and takes
            // 20.
            return new()
            {
                Items = await orders.OrderByDescending(x => x.Created).Skip((currentPage - 1) * pageSize).Take(pageSize)
                    .ToListAsync(),
                Total = await orders.SumAsync(f => f.Total),
                ItemsCount = await orders.CountAsync()
            };
        }
    }
}
