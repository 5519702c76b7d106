/*
 * Returns one page of call-center orders that are neither canceled nor missing a positive
 * ArticulId, projected into DTOs with customer, courier and delivery fields. One filtered query is
 * built, then executed twice: once for the newest-first page and once for the total match count.
 */
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        [HttpGet("order-courier-list")]
        public async Task<PaginationObject<CallCenterOrderDTO>> GetCallCenterOrders(int currentPage, int pageSize)
        {
            // Both the status and the IsCanceled flag must show the order as active, and ArticulId
            // must be above zero.
            var orders = _dbContext.Orders.Where(x => x.OrderType == OrderType.Call)
                .Where(x => x.OrderStatus != OrderStatus.Canceled)
                .Where(x => !x.IsCanceled && x.ArticulId > 0)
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
                    OrderType = x.OrderType
                });

            var response = new PaginationObject<CallCenterOrderDTO>();

            // Pages start at 1: currentPage 3 with pageSize 20 skips 40 rows and takes 20.
            response.Items = await orders.OrderByDescending(x => x.Created)
                .Skip((currentPage - 1) * pageSize).Take(pageSize)
                .ToListAsync();

            // Counts the unpaged query, so ItemsCount is the total number of matching orders, not
            // the page length.
            response.ItemsCount = await orders.CountAsync();

            return response;
        }
    }
}
