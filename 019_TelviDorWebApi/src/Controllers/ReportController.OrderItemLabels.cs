/*
 * Builds a paginated report of labels on order items from non-canceled orders that carry at least
 * one label. When search text is given, it matches a label exactly or the product title
 * case-insensitively. Paging selects order items, newest first, and each selected item then
 * expands into one row per non-empty label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// NonAction keeps MVC from exposing this method as an HTTP endpoint.
        /// </summary>
        [NonAction]
        public async Task<PaginationObject<ReportOrderItemLabelGetDto>> GetOrderItemLabels([FromQuery] OrderLabelGetQuery query)
        {
            var queryable = _dbContext.OrderItems
                .WhereIf(!string.IsNullOrWhiteSpace(query.SearchingString),
                    t => t.Labels.Contains(query.SearchingString) ||
                         EF.Functions.ILike(t.Product.Title, $"%{query.SearchingString}%"))
                .Where(t => !t.Order.IsCanceled)
                .Where(t => t.Labels.Any())
                .Select(t => new
                {
                    t.Labels,
                    OrderItemId = t.Id,
                    t.OrderId,
                    t.Created,
                    t.Product.Title,
                    t.Order.OrderNumber,
                    t.Order.WorkerShiftId,
                });

            // Pages are 1-based, so CurrentPage 3 with PageSize 20 skips 40 items and takes the
            // next 20.
            var items = await queryable
                .OrderByDescending(t => t.Created)
                .Skip((query.CurrentPage - 1) * query.PageSize)
                .Take(query.PageSize)
                .ToListAsync();
            // The count is of order items, not label rows, so a page can hold more rows than
            // PageSize and ItemsCount won't equal the total row count.
            var totalCount = await queryable.CountAsync();

            var preparedItems = new List<ReportOrderItemLabelGetDto>();
            foreach (var item in items)
            {
                if (item.Labels.Any())
                {
                    // Null or empty labels are dropped, so an item with only such labels adds no
                    // rows. OrderData reads "#105/7" for order 105 on shift 7, or "#105" when
                    // there is no shift.
                    preparedItems.AddRange(item.Labels.Where(l => !string.IsNullOrEmpty(l)).Select(l => new ReportOrderItemLabelGetDto
                    {
                        Label = l,
                        OrderId = item.OrderId,
                        OrderItemId = item.OrderItemId,
                        Date = item.Created,
                        Product = item.Title,
                        OrderData = item.WorkerShiftId.HasValue
                            ? $"#{item.OrderNumber}/{item.WorkerShiftId}"
                            : $"#{item.OrderNumber}"
                    }));
                }
            }

            return new PaginationObject<ReportOrderItemLabelGetDto> { Items = preparedItems, ItemsCount = totalCount };
        }
    }
}
