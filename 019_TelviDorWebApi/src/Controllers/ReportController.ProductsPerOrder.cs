/*
 * Builds a sales-per-product report for one product category. It loads order item rows, return
 * item rows and, unless excluded, worker personal order rows, and merges them into one flat list
 * of ProductPerOrderReportModel rows. Worker names for order and return rows come from a second
 * query keyed by the worker ids those rows carry. The flat rows are then grouped by product and
 * unit price into summed totals, and both lists, sorted by product title, are wrapped in a
 * ReportCategoryRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Exceptions;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Helpers;
using TelviDor.Shared.Models;
using TelviDor.VCR;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// NonAction keeps ASP.NET Core MVC from exposing this public method as an HTTP endpoint.
        /// </summary>
        [NonAction]
        public async Task<ReportCategoryRoot> GetProductPerOrderReport2(int categoryId,CategoryReportQuery paramQuery)
        {
            var query = GetBaseCategoryQuery(paramQuery); 
            // Sales and returns are narrowed to the same category so both row sets can be merged
            // into one report.
            query = query.Where(t => t.Product.ProductCategoryId == categoryId);
            
            var queryReturn = GetBaseReturnCategoryQuery(paramQuery); 
            queryReturn = queryReturn.Where(t => t.Product.ProductCategoryId == categoryId); 
 
            // Sale rows leave ReturnQty and ReturnAmount at their defaults, and SelfPrice becomes
            // the line cost: unit self price 4 with Count 3 gives 12.
            var items = await query
                .Select(x => new ProductPerOrderReportModel()
                {
                    Count = x.Count,
                    Created = x.Created,
                    OrderNumber = x.Order.OrderNumber,
                    OrderType = x.Order.OrderType,
                    ProductTitle = x.Product.Title,
                    Total = x.Total,
                    Price = x.Price,
                    IsCallCenter = (int)x.Order.ExternalOrder == 1,
                    ProductId = x.ProductId,
                    WorkerId = x.WorkerId,
                    SelfPrice = x.SelfPrice * x.Count
                })
                .ToListAsync();

            // Return rows fill only the return fields, so Count, Total and SelfPrice stay at their
            // defaults. Created takes the return date, and WorkerId is whoever created the return.
            var itemsReturn = await queryReturn
                .Select(x => new ProductPerOrderReportModel()
                { 
                    ReturnQty = x.Quantity, 
                    Created = x.OrderReturn.ReturnDate,
                    OrderNumber = x.OrderReturn.Order.OrderNumber,
                    OrderType = x.OrderReturn.Order.OrderType,
                    ProductTitle = x.Product.Title,  
                    ReturnAmount = x.Amount,
                    Price = x.Price,
                    ProductId = x.ProductId, 
                    WorkerId = x.OrderReturn.CreatedById,  

                })
                .ToListAsync();
            
            // Only order and return rows feed this id list, because personal order rows get their
            // worker name in their own projection.
            var workersIdList = items.Concat(itemsReturn).Where(t => t.WorkerId.HasValue).Select(t => t.WorkerId.Value).Distinct();
             
            // The id list is sent with the query as a Contains filter, and the names come back as
            // an id-to-name dictionary.
            var workers = await _dbContext.Workers.Where(t => workersIdList.Contains(t.Id))
                .Select(t => new  
                {
                    t.Name, 
                    t.Id
                })
                .ToDictionaryAsync(t => t.Id, t => t.Name);
            var personalOrders = new List<ProductPerOrderReportModel>();
            // When the flag is set, personalOrders stays an empty list, so the concatenation below
            // still works.
            if (!paramQuery.ExcludeWorkerPersonalOrder) {
                 // Personal orders are filtered by their parent's Created date inside the
                 // inclusive From..To range and must not be canceled.
                 var ctx = _dbContext.WorkerPersonalOrderItems
                    .Where(x => x.WorkerPersonalOrder.Created >= paramQuery.From && x.WorkerPersonalOrder.Created <= paramQuery.To)
                    .Where(x => !x.WorkerPersonalOrder.IsCanceled);

                // These rows never set WorkerId, so the name lookup below leaves their WorkerName
                // as projected.
                personalOrders = await ctx.Where(x => x.Product.ProductCategoryId == categoryId)
                    .Select(x => new ProductPerOrderReportModel()
                    {
                        Count = x.Count,
                        Created = x.Created,
                        OrderNumber = x.WorkerPersonalOrder.OrderNumber,
                        OrderType = OrderType.WorkerPersonalOrder,
                        ProductTitle = x.Product.Title,
                        Total = x.Total,
                        Price = x.Price,
                        IsCallCenter = false,
                        ProductId = x.ProductId,
                        WorkerName = x.WorkerId != null ? x.Worker.Name : null,
                    })
                    .ToListAsync();

            }

            var itemsConcat = items.Concat(personalOrders)
                .Concat(itemsReturn)
                .Select(t =>
                {
                    // GetValueOrDefault yields null for an id missing from the dictionary. The row
                    // object is changed in place and then returned.
                    if (t.WorkerId.HasValue)
                        t.WorkerName = workers.GetValueOrDefault(t.WorkerId.Value);
                    return t;
                })
                .ToList();
            
            // Rows group on product and unit price, so one product sold at two prices yields two
            // rows. For example, 3 sold at 10 plus 1 returned at 10 gives Count 3 and ReturnQty 1
            // in one group, and the title comes from the group's first row.
            var itemsGrouped = itemsConcat 
                .GroupBy(t => new {t.ProductId, t.Price})
                .Select(t => new ProductPerOrderGroupedReportModel()
                {
                    ProductId = t.Key.ProductId,
                    Count = t.Sum(f => f.Count),
                    Price = t.Key.Price,
                    ProductTitle = t.First().ProductTitle,
                    Total = t.Sum(f => f.Total),
                    SelfPrice = t.Sum(f => f.SelfPrice),
                    ReturnQty = t.Sum(f => f.ReturnQty),
                    ReturnAmount = t.Sum(f => f.ReturnAmount) 

                }) ;
            // Both the flat rows and the grouped rows are ordered by product title before they go
            // into the root.
            var root = new ReportCategoryRoot(itemsConcat.OrderBy(t => t.ProductTitle), itemsGrouped.OrderBy(t => t.ProductTitle));

            return root;

        }  
    }
}
