using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Exceptions;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        private async Task<IEnumerable<ProductCountDto>> GetTop5SoldProducts(ReportScope scope)
        {
            // Grouping on both id and title lets the title be projected without a second lookup.
            // Ordering comes before Take so the 50 kept are the highest totals.
            var result = BuildOrderItemsQuery(scope)
                .GroupBy(x => new {x.ProductId, x.Product.Title})
                .OrderByDescending(g => g.Sum(x => x.Count))
                .Select(g => new ProductCountDto
                {
                    ProductId = g.Key.ProductId,
                    Product = g.Key.Title,
                    Count = g.Sum(x => x.Count)
                })
                .Take(50);
            return await result.ToListAsync();
        }

#if false // another version of the canceled report (repositories and order/user fields of another program); see GenerateCanceledReport in ReportService.OverallStatsAndCanceledReport.cs
        public async Task<PaginationCanceledObject<CanceledItemReportModel>> GetCanceledItemReportPaginated(ReportCanceledQuery query)
        {
            var scope = (ReportScope) query.ScopeFilter;

            // The window starts at local midnight, going back as many days as the scope's numeric
            // value. For example, scope 7 at 15:00 on a Wednesday covers from 00:00 on the
            // previous Wednesday.
            var canceledOrders = _orderRepository.All().Where(x => x.CreationDate >= DateTime.Now.Date.AddDays(-(int) scope));
            
            var removedOrderItems = _removedOrderItemRepository.All().Where(x => canceledOrders.Select(o => o.Id).Contains(x.OrderId))
                .Include(x => x.User)
                .Include(x => x.Deleter)
                .Include(x => x.Order)
                .ThenInclude(x => x.Client)
                .Include(x => x.Order)
                .ThenInclude(x => x.OrderItems)
                .Include(x => x.OrderItem)
                .ThenInclude(x => x.Product);
                
            // Each row is one removed item. It carries its order's whole cost and every remaining
            // item, so an order with two removed items appears twice.
            var result = removedOrderItems.OrderByDescending(x => x.Order.CreationDate).Select(x => new CanceledItemReportModel
            {
                OrderId = x.Order.Id,
                CreationDate = x.Order.CreationDate.ToString(),
                OrderCost = x.Order.OrderItems.Sum(s => s.Cost),
                OrderItems = x.Order.OrderItems.Select(s => new CanceledOrderItemModel{
                    Title = s.Product.Title,
                    Count = s.Count,
                    Cost = s.Cost,
                    DiscountPercent = s.DiscountPercent
                }),
                WaiterFullName = x.User.FullName,
                DeleterFullName = x.Deleter == null ? "" : x.Deleter.FullName,
                Reason = x.Reason,
            });

            // This is summed over the full filtered set before paging, so the total does not
            // change with Page. Repeated orders add their cost once per removed item.
            var orderCountSum = await result.Select(x => x.OrderCost).SumAsync();
            
            var paginated = PaginationCanceledObject<CanceledItemReportModel>.Create(result, query.Page, query.PageSize, orderCountSum);
            
            return paginated;
        }
#endif
    }
}
