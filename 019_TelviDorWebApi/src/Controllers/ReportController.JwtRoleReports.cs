/*
 * Provides two reports for the Operator, Admin and SuperAdmin roles under the JWT scheme. The
 * product coefficient report loads order items in a date range and groups them in memory, first by
 * worker and then by product, pairing each product's sold quantity with the worker's order count.
 * The day task report builds one filtered query of ingredient income entries and projects it to
 * DTOs with sub-income totals. It returns either every row or one page, together with the full row
 * count and the value sum of Price times IngredientAmount.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Application;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;


namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// The route is given in full and answers only GET requests.
        /// </summary>
        [Route("api/Report/getProductCoefficientReport")]
        [AcceptVerbs("GET")]
        [Authorize(AuthenticationSchemes = JwtAuthOptions.AuthenticationSchemes, Roles = "Operator, Admin, SuperAdmin")]
        public async Task<List<Shared.Models.ProductCoefficientReportModel>> GetProductCoefficientReport(DateTime from, DateTime  to)
        {
            // Cancelled orders and items without a worker are left out. Both date bounds are
            // inclusive.
            var dataBase =  _dbContext.OrderItems
                    .Where(x => !x.Order.IsCanceled)
                    .Where(x => x.WorkerId != null)
                    .Where(x => x.Created >= from && x.Created <= to);
                // All matching rows are loaded into memory, and the grouping happens on the
                // client.
                var products = await dataBase
                  .Select(x => new
                  {
                      Product = new ProductDisplayDto { Id = x.Product.Id, Title = x.Product.Title },
                      Coefficient = x.Product.Coefficient,
                      Count = x.Count,
                      WorkerId = x.WorkerId,
                      WorkerName = x.Worker.Name,
                      OrderId=x.OrderId

                  }).ToListAsync();
            var models = new List<Shared.Models.ProductCoefficientReportModel>();
            // Items were filtered to a non-null WorkerId, so worker.Key.Value below always has a
            // value.
            foreach (var worker in products.GroupBy(x => x.WorkerId))
            {
                // Every row in the group shares one WorkerId, so the first row's name stands for
                // the group.
                var workerName = worker.First().WorkerName;
                // Orders are counted across all of the worker's items, including those without a
                // coefficient, so every product row for that worker carries the same total.
                var ordersCount = worker.GroupBy(t => t.OrderId).Count();
                // Only products with a positive coefficient are listed; CurrentCoefficient comes
                // from the first row and ProductSoldCount sums Count. A worker with items in 3
                // orders who sold product A 4 times gets ProductSoldCount 4 and OrdersCount 3.
                // Rows are sorted by CoefficientSatisfied, then by title.
                var productCoefficient =
                       worker.Where(t => t.Coefficient > 0)
                        .GroupBy(x => x.Product.Id)
                        .Select(x => new Shared.Models.ProductCoefficientItem
                        {
                            Product = x.First().Product,
                            CurrentCoefficient = x.First().Coefficient,
                            ProductSoldCount = x.Sum(f => f.Count),
                            OrdersCount = ordersCount
                        })
                        .OrderBy(x => x.CoefficientSatisfied)
                        .ThenBy(x => x.Product.Title);

                // A worker none of whose items has a positive coefficient still gets a model, with
                // an empty product list.
                models.Add(new Shared.Models.ProductCoefficientReportModel
                {
                    WorkerId = worker.Key.Value,
                    ProductCoefficients = productCoefficient,
                    WorkerName = workerName
                });
            }

            return models;
        }

        
        /// <summary>
        /// currentPage is 1-based, and a categoryId or warehouseId of 0 drops that filter. With
        /// ignorePagination all rows are returned and currentPage is only echoed back.
        /// </summary>
        [Route("api/Report/getDayTaskReport")]
        [AcceptVerbs("GET")]
        [Authorize(AuthenticationSchemes = JwtAuthOptions.AuthenticationSchemes, Roles = "Operator, Admin, SuperAdmin")]
        public async Task<PaginationIncomeObject<IngredientIncomeDto>> GetDayTaskReport(int currentPage, int pageSize,
            DateTime from, DateTime to, int categoryId, int warehouseId, bool ignorePagination = false)
        {
            // Deleted entries, inactive ingredients and inactive categories are always excluded,
            // whatever filters are applied.
            IQueryable<IncomeItem> baseDatabaseQuery = _dbContext.IncomeItems
                .Where(x => !x.IsDeleted)
                .Where(x => x.Ingredient.IsActive)
                .Where(x => x.Ingredient.Category.IsActive);

            // A value of 0 means no category filter. The warehouse filter below works the same
            // way.
            if (categoryId != 0)
            {
                baseDatabaseQuery = baseDatabaseQuery
                    .Where(x => x.Ingredient.Category.Id == categoryId);
            }

            if (warehouseId != 0)
            {
                baseDatabaseQuery = baseDatabaseQuery
                    .Where(x => x.WarehouseId == warehouseId);
            }

            // The bounds are converted to the kind used for stored timestamps before comparing.
            // The product report compares from and to unconverted.
            from = from.ConvertToEntityTimeKind();
            to = to.ConvertToEntityTimeKind();

            baseDatabaseQuery = baseDatabaseQuery
                .Where(x => x.Created >= from).Where(x => x.Created <= to);

            // TotalPrice is Price times IngredientAmount, so 4 units at 2.5 give 10. The
            // SubIncomes fields sum the child entries, and IncomeAmount and IncomePrice repeat the
            // amount and price sums. CreatedDateTime uses the general date and long time format
            // "G".
            IQueryable<IngredientIncomeDto> incomes = baseDatabaseQuery
                .Select(x => new IngredientIncomeDto
                {
                    Id = x.Id,
                    Price = x.Price,
                    Name = x.Ingredient.Name,
                    TotalPrice = x.Price * x.IngredientAmount,
                    IngredientAmount = x.IngredientAmount,
                    IngredientId = x.IngredientId,
                    SubIncomesPrice = x.SubIncomes.Sum(p => p.Price),
                    SubIncomesAmount = x.SubIncomes.Sum(p => p.IngredientAmount),
                    MinimalIngredientBalance = x.Ingredient.MinIngredientAmount,
                    CategoryOfProducts = x.Ingredient.Category.Name,
                    SubIncomesTotalPrice = x.SubIncomes.Sum(p => p.TotalPrice),
                    Unit = x.Ingredient.Unit.Name,
                    CreatedDateTime = x.Created.ToString("G"),
                    IncomeAmount = x.SubIncomes.Sum(t => t.IngredientAmount),
                    IncomePrice = x.SubIncomes.Sum(t => t.Price),
                    WarehouseId=x.WarehouseId,
                    WarehouseName=x.Warehouse.Name
                });

            if (ignorePagination)
            {
                var allIngredients = await incomes.ToListAsync();

                return new PaginationIncomeObject<IngredientIncomeDto>
                {
                    CurrentPage = currentPage,
                    Data = allIngredients,
                    Count = await incomes.CountAsync(),
                    Sum = await baseDatabaseQuery.SumAsync(x => x.IngredientAmount * x.Price)
                };
            }

            // Page 2 with size 10 skips 10 rows; no ordering is applied before Skip.
            var ingredients = await incomes
                .Skip(pageSize * currentPage - pageSize)
                .Take(pageSize)
                .ToListAsync();

            // Count and Sum cover every filtered row, not only the page, and Sum uses the same
            // Price times IngredientAmount as TotalPrice.
            return new PaginationIncomeObject<IngredientIncomeDto>
            {
                CurrentPage = currentPage,
                Data = ingredients,
                Count = await incomes.CountAsync(),
                Sum = await baseDatabaseQuery.SumAsync(x => x.IngredientAmount * x.Price)
            };
        }

    }
}
