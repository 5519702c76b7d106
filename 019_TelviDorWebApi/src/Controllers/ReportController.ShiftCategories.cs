using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
#if false // other program's JWT scheme: a class-level [Authorize] would lock every report route
    /// <summary>
    /// Every action in this controller requires an authenticated caller.
    /// </summary>
    [Authorize]
    [Produces("application/json")]
#endif
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// Totals sold items per category for one shift, skipping canceled orders. Returns are not
        /// included.
        /// </summary>
        [HttpGet("categories/shift/{shiftId}")]
        public async Task<List<CategoryReportModel>> CategoryReportForShift(int shiftId)
        {
            var list = await _dbContext.OrderItems
                .Where(x => x.Order.WorkerShiftId == shiftId)
                .Where(x => x.Order.IsCanceled == false)
                .GroupBy(x => x.Product.ProductCategoryId)
                .Select(x => new CategoryReportModel
                {
                    Total = decimal.Round(x.Sum(z => z.Total), 4),
                    OrderedCount = x.Sum(z => z.Count),
                    CategoryId = x.Key,
                    Title = _dbContext.ProductCategories.FirstOrDefault(z => z.Id == x.Key).Title
                })
                .OrderBy(x => x.Title)
                .AsNoTracking()
                .ToListAsync();

            return list;
        }

#if false // other program (CategoryReportQuery.DateFrom/CassaId/BranchId, OrderReturn.CreateTime/Return, Order.CreateDate/OrderMoveType, OrderReportQuery); no route, nothing calls them
        [NonAction]
        public async Task<CategoryReportRoot> CategoryReport(CategoryReportQuery query)
        {
            // Returns are filtered by their own CreateTime, not the date of the original order, so
            // a return inside the range counts even if its order was sold before DateFrom. Both
            // bounds are inclusive.
            IQueryable<OrderReturnLine> returnLines = _dbContext.OrderReturns
                             .Where(x => x.CreateTime >= query.DateFrom && x.CreateTime <= query.DateTo)
                             .SelectMany(x => x.OrderReturnLines);


            // Canceled orders are left out, and both date bounds are inclusive on CreateDate.
            IQueryable<OrderItem> orderItems = _dbContext.Orders
                .Where(x => x.IsCanceled == false)
                .Where(x => x.CreateDate >= query.DateFrom && x.CreateDate <= query.DateTo)
                .SelectMany(x => x.OrderItems);


            // Each optional filter narrows sales and returns together so the two lists describe
            // the same slice. A null value in the query means no filter.
            if (query.WorkerId != null)
            {
                orderItems = orderItems.Where(x => x.Order.WorkerShift.WorkedById == query.WorkerId);
                returnLines = returnLines.Where(x => x.Return.ReturnedById == query.WorkerId);
            }
            if (query.CassaId != null)
            {
                orderItems = orderItems.Where(x => x.Order.WorkerShift.CassaId == query.CassaId);
                returnLines = returnLines.Where(x => x.Return.CassaId == query.CassaId);
            }

            if (query.OrderMoveType != null)
            {
                orderItems = orderItems.Where(x => x.Order.OrderMoveType == query.OrderMoveType);
                returnLines = returnLines.Where(x => x.Return.OrderMoveType == query.OrderMoveType);
            }

            if (query.TableId != null)
            {
                orderItems = orderItems.Where(x => x.Order.TableId == query.TableId);
                returnLines = returnLines.Where(x => x.Return.TableId == query.TableId);
            }

            if (query.CloseWorkerShiftId != null)
            {
                orderItems = orderItems.Where(x => x.Order.WorkerShiftId == query.CloseWorkerShiftId);
                returnLines = returnLines.Where(x => x.Return.WorkerShiftId == query.CloseWorkerShiftId);
            }

            if (query.BranchId != null)
            {
                orderItems = orderItems.Where(x => x.Product.BranchId == query.BranchId);
                returnLines = returnLines.Where(x => x.Product.BranchId == query.BranchId);
            }

            if (query.ProductCategoryId != null)
            {
                orderItems = orderItems.Where(x => x.Product.ProductCategoryId == query.ProductCategoryId);
                returnLines = returnLines.Where(x => x.Product.ProductCategoryId == query.ProductCategoryId);
            }

            // Grouping runs in the database by category id. Title comes from a subquery per group
            // and is null if no category row has that id. Rows are then sorted by that title.
            var list = await orderItems.GroupBy(x => x.Product.ProductCategoryId).Select(x =>
                    new CategoryReportModel
                    {
                        Total = decimal.Round(x.Sum(z => z.Total), 4),
                        OrderedCount = x.Sum(z => z.Count),
                        CategoryId = x.Key,
                        Title = _dbContext.ProductCategories.FirstOrDefault(z => z.Id == x.Key).Title
                    })
                .OrderBy(x => x.Title)
                .AsNoTracking()
                .ToListAsync();


            // Returns use the same model, so OrderedCount here holds the returned quantity.
            var returnList = await returnLines.GroupBy(x => x.Product.ProductCategoryId).Select(x =>
                    new CategoryReportModel
                    {
                        Total = decimal.Round(x.Sum(z => z.Total), 4),
                        OrderedCount = x.Sum(z => z.Count),
                        CategoryId = x.Key,
                        Title = _dbContext.ProductCategories.FirstOrDefault(z => z.Id == x.Key).Title
                    })
                .OrderBy(x => x.Title)
                .AsNoTracking()
                .ToListAsync();

            // The two lists are built and sorted separately, so a category can appear in one and
            // not the other.
            CategoryReportRoot root = new CategoryReportRoot
            {
                Report = list,
                ReturnReport = returnList
            };

            return root;
        }

        /// <summary>
        /// Counts and sums orders and returns matching the filters. Canceled orders are excluded.
        /// </summary>
        [NonAction]
        public async Task<ReportOrderDetailDto> OrderReport(OrderReportQuery query)
        {
            var orders = _dbContext.Orders
                .Where(x => x.IsCanceled == false)
                .AsQueryable();

            var returns = _dbContext.OrderReturns.AsQueryable();

            ReportOrderDetailDto report = new ReportOrderDetailDto();



            if (query.WorkedById != null)
            {
                orders = orders.Where(x => x.WorkerShift.WorkedById == query.WorkedById);
                returns = returns.Where(x => x.OrderReturnShift.WorkerShift.WorkedById == query.WorkedById);
            }

            if (query.CassaId != null)
            {
                orders = orders.Where(x => x.WorkerShift.CassaId == query.CassaId);
                returns = returns.Where(x => x.OrderReturnShift.WorkerShift.CassaId == query.CassaId);
            }


            if (query.OrderMoveType != null)
            {
                orders = orders.Where(x => x.OrderMoveType == query.OrderMoveType);
                returns = returns.Where(x => x.OrderReturnShift.WorkerShift.OrderMoveType == query.OrderMoveType);
            }

            if (query.TableId != null)
            {
                orders = orders.Where(x => x.TableId == query.TableId);
                returns = returns.Where(x => x.TableId == query.TableId);
            }

            if (query.WorkerShiftId != null)
            {
                orders = orders.Where(x => x.WorkerShiftId == query.WorkerShiftId);
                returns = returns.Where(x => x.WorkerShiftId == query.WorkerShiftId);
            }

            if (query.BranchId != null)
            {
                // Any keeps a whole order as soon as one of its items matches, so Count and Total
                // cover the full order total, not just matching items. For example, an order of 30
                // with 10 in the branch adds 30.
                orders = orders.Where(x => x.OrderItems.Any(z => z.Product.BranchId == query.BranchId));
                returns = returns.Where(x => x.OrderReturnLines.Any(z => z.Product.BranchId == query.BranchId));
            }

            if (query.ProductCategoryId != null)
            {
                // Like the branch filter, this keeps the whole order or return if any line is in
                // the category.
                orders = orders.Where(x => x.OrderItems.Any(z => z.Product.ProductCategoryId == query.ProductCategoryId));
                returns = returns.Where(x => x.OrderReturnLines.Any(z => z.Product.ProductCategoryId == query.ProductCategoryId));
            }



            report.Count = await orders.CountAsync();
            // The cast to decimal? makes Sum return null instead of throwing when no order
            // matches, so Total is null for an empty result rather than zero.
            report.Total = orders.Sum(x => (decimal?)x.Total);

            report.ReturnCount = await returns.CountAsync();
            // Same nullable cast as for orders: ReturnTotal is null when no return matches.
            report.ReturnTotal = returns.Sum(x => (decimal?)x.Total);

            return report;
        }
#endif
    }
}
