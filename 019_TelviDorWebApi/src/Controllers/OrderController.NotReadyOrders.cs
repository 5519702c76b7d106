/*
 * Returns orders that are neither canceled nor ready, created within a look-back window of days
 * and matching the order types the caller switches on. Each order is projected with its items into
 * DTOs, newest first. Both routes reach the same action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        [HttpGet("GetNotReadyOrders")]
        [HttpGet("tv")]
        public async Task<IEnumerable<OrderedProductDto>> GetNotReadyOrder([FromQuery] GetNotReadyOrder getNotReadyOrder)
        {
            // The window is compared by calendar date, so LastNDays = 0 keeps only today's orders
            // and LastNDays = 2 keeps today plus the two days before.
            var lastNDays = DateTime.Now.AddDays(-getNotReadyOrder.LastNDays);
            // ToTable and Remote match only by equality, while TakeAway and Hall match by flag.
            // With all four switches off, the list is empty. TableNumber stays empty unless the
            // order is exactly ToTable.
            var takeAwayQuery = await _dbContext.Orders.Where(x => !x.IsCanceled && !x.IsOrderReady).Where(x => x.Created.Date >= lastNDays.Date)
                .Where(x => (getNotReadyOrder.GetTableOrder && x.OrderType == OrderType.ToTable) || (getNotReadyOrder.GetTakeAwayOrder && x.OrderType.HasFlag(OrderType.TakeAway)) ||
                            (getNotReadyOrder.GetDeliverOrder && x.OrderType == OrderType.Remote) || (getNotReadyOrder.GetHallOrder && x.OrderType.HasFlag(OrderType.Hall))).Select(x => new OrderedProductDto()
                {
                    Created = x.Created,
                    OrderType = x.OrderType,
                    OrderId = x.Id,
                    OrderNumber = x.OrderNumber,
                    TableNumber = (x.OrderType == OrderType.ToTable ? x.TableModel.Title : string.Empty),
                    NewCreatedItems = x.OrderItems.Select(z => new OrderedProductItemDto
                    {
                        Count = z.Count,
                        OrderId = z.OrderId,
                        Created = z.Created,
                        OrderItemId = z.Id,
                        ProductTitle = z.Product.Title,
                        State = z.OrderItemState,
                        ProductId = z.ProductId,
                        GroupNumber = z.GroupNumber
                    }).ToList()
                }).OrderByDescending( x => x.Created).ToListAsync();
            return takeAwayQuery;
        }
    }
}
