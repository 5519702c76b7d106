/*
 * Builds two paginated reports from JSON filters. The shift report lists each order in a date
 * range with its outcome total, employee and shift. The ingredient report turns order outcome
 * items into quantities and, where a matching ingredient exists, multiplies them by its cost
 * price. Both reports treat a WarehouseId of 0 as all warehouses. The ingredient report runs its
 * joins and filters in the database, then applies a quantity fallback and pagination in memory,
 * and then looks up the cost of each item on the returned page. A helper totals the coming cost of
 * one order.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        [HttpPost("shifts")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(PaginationObjectWithTotal<ReportShiftModel>))]
        public async Task<ActionResult> GetReportShifts([FromBody] ReportShiftsFilter filter)
        {
            var reportShifts = await GetShiftsReportAsync(filter);
            return Ok(reportShifts);
        }

        private async Task<PaginationObjectWithTotal<ReportShiftModel>> GetShiftsReportAsync(ReportShiftsFilter filter)
        {
            // Both date bounds are inclusive, so an order dated exactly on From or To is part of
            // the report.
            var query = _db.Orders.Where(x=>x.Date >= filter.From && x.Date <= filter.To);

            if (filter.WarehouseId!=0)
            {
                query = query.Where(x => x.WarehouseId == filter.WarehouseId);
            }

            // The key selector returns the same value for every row, so the page boundaries follow
            // no sort key given here; TotalCount is kept for the response.
            var orderPaginationList = await query.ToPaginationAsync(_ => 0, currentPage: filter.CurrentPage, pageSize: filter.PageSize, ignorePagination: filter.IgnorePagination);

            // The page of orders is mapped in memory, and Sum is the total of Summ over all
            // outcomes of the order.
            var reportShifts = orderPaginationList.Select(x => new ReportShiftModel
            {
                OrderId = x.Id,
                Sum = x.OrderOutcome.Sum(x => x.Summ),
                Employee = new EmployeeModel
                {
                    Id = x.Employee.Id,
                    FirstName = x.Employee.FirstName,
                    LastName = x.Employee.LastName,
                    FatherName = x.Employee.FatherName
                },
                Shift = new ShiftModel
                {
                    Id = x.Shift.Id,
                    Date = x.Date
                }
            }).ToList();

            // The total passed here is the unpaged count of matching orders, not the size of this
            // page.
            return reportShifts.ToPagination(orderPaginationList.TotalCount);
        }

        [HttpPost("ingredients")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(PaginationObjectWithTotal<ReportIngredient>))]
        public async Task<ActionResult> GetIncomeReport([FromBody] ReportIngredientFilter filter)
        {
            var incomeItem = await GetIngredientsReportAsync(filter.WarehouseId, filter.FromDate, filter.ToDate, filter.IgnorePagination, filter.CurrentPage, filter.PageSize);
            return Ok(incomeItem);
        }

        private async Task<PaginationObjectWithTotal<ReportIngredient>> GetIngredientsReportAsync(int warehouseId, DateTime from, DateTime to, bool ignorePagination, int currentPage, int pageSize)
        {
            var fromDate = from;
            var toDate = to;

            // Orders with PayTypeId 3 are excluded before the date filter; the date range is
            // inclusive at both ends.
            var query = _db.OrderOutcItems
                .Where(x => x.OrderOutcome.Order.PayTypeId != 3)
                .Where(x => x.OrderOutcome.Order.Date >= fromDate && x.OrderOutcome.Order.Date <= toDate);

            if (warehouseId != 0)
                query = query.Where(x => x.OrderOutcome.Order.WarehouseId == warehouseId);

            // Each outcome item is matched to its nomenclature, that nomenclature's category and
            // the order's production type; rows with production type 1010 are dropped. Quantity is
            // the item quantity times SpecVolume, for example 2 × 0.5 = 1.
            var query2 = query
                  .Join(_db.NomenclatureDetails, orderItem => orderItem.NomenklatureId, nomenklatura => nomenklatura.Id, (orderOutComeItem, nomenklatura) => new { orderOutComeItem, nomenklatura })
                  .Join(_db.NomenclatureCategories, b => b.nomenklatura.CategoryId, nomenklaturaCategory => nomenklaturaCategory.Id, (b, nomenklaturaCategory) => new { b, nomenklaturaCategory })
                  .Join(_db.ProductionTypes, c => c.b.orderOutComeItem.OrderOutcome.Order.ProductionTypeId, productionType => productionType.Id, (c, productionType) => new { c, productionType })
                  .Where(x => x.productionType.Id != 1010)
                  .Select(x => new ReportIngredient
                  {
                      Date = x.c.b.orderOutComeItem.OrderOutcome.Order.Date,
                      IngredientName = x.c.b.nomenklatura.Name,
                      Quantity = x.c.b.orderOutComeItem.Quantity * x.c.b.nomenklatura.SpecVolume,
                      ProductionType = x.productionType.Name,
                      ProductionTypeId = x.productionType.Id,
                      NomenklaturaId = x.c.b.orderOutComeItem.NomenklatureId,
                      OrderId = x.c.b.orderOutComeItem.OrderOutcome.OrderId,
                      Nomenklatura = x.c.b.nomenklatura,
                  });

            var incomeItems = await query2.ToListAsync();
            // A non-positive computed quantity is replaced by SpecVolume. For example, an item
            // with quantity 0 and SpecVolume 0.5 reports 0.5.
            var incomeItemN = incomeItems.Select(x =>
            {

                return new ReportIngredient
                {
                    Date = x.Date,
                    IngredientName = x.IngredientName,
                    Quantity = x.Quantity > 0 ? x.Quantity : x.Nomenklatura.SpecVolume,
                    ProductionType = x.ProductionType,
                    NomenklaturaId = x.NomenklaturaId,
                    OrderId = x.OrderId,
                    Nomenklatura = x.Nomenklatura,
                    ProductionTypeId = x.ProductionTypeId,
                };
            });
            // After the rows are re-wrapped as an in-memory queryable, the synchronous
            // ToPagination below pages them in memory rather than in the database.
            query2 = incomeItemN.AsQueryable();

            var incomeItem = query2.ToPagination(_ => 0, currentPage: currentPage, pageSize: pageSize, ignorePagination: ignorePagination);

            // This loop makes one database lookup for each item on the page. An item whose
            // nomenclature has no ingredient keeps its quantity; otherwise the quantity becomes a
            // cost, for example 1 × 120 = 120.
            foreach (var item in incomeItem)
            {
                var ingridient = await _db.Ingredients.FirstOrDefaultAsync(x => x.NomenclatureDetailId == item.NomenklaturaId);
                if (ingridient is null)
                    continue;
                item.Quantity *= ingridient.CostPrice;
            }

            return incomeItem;
        }



        /// <summary>
        /// The cost is the sum of Quantity × Price over all coming items of every coming that
        /// belongs to the order. When there are no rows, the sum of the empty array is 0.
        /// </summary>
        private async Task<decimal> GetComingOrderCost(int orderId)
        {
            var query = from orderComing in _db.OrderComings
                        join comingItem in _db.ComingItems on orderComing.Id equals comingItem.OrderComingId
                        where orderComing.OrderId == orderId
                        select new { orderComing, comingItem };

            var prices = await query.Select(x => x.comingItem.Quantity * x.comingItem.Price).ToArrayAsync();
            return prices.Sum();
        }
    }
}
