using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ReportService
    {
        public async Task<List<ProductCoefficientReportModel>> GenerateProductCoefficientReport(DateTime from, DateTime to)
        {
            // Canceled orders and items without a worker are left out; both date bounds are inclusive.
            var products = await _dbContext.OrderItems
                .Where(x => !x.Order.IsCanceled)
                .Where(x => x.WorkerId != null)
                .Where(x => x.Created >= from && x.Created <= to)
                .Select(x => new
                {
                    Product = new ProductDisplayDto { Id = x.Product.Id, Title = x.Product.Title },
                    x.Product.Coefficient,
                    x.Count,
                    x.WorkerId,
                    WorkerName = x.Worker.Name,
                    x.OrderId
                }).ToListAsync();

            var models = new List<ProductCoefficientReportModel>();
            foreach (var worker in products.GroupBy(x => x.WorkerId))
            {
                // Orders are counted over all the worker's items, so every product row of the worker
                // carries the same order count.
                var ordersCount = worker.GroupBy(t => t.OrderId).Count();
                models.Add(new ProductCoefficientReportModel
                {
                    WorkerId = worker.Key.Value,
                    WorkerName = worker.First().WorkerName,
                    ProductCoefficients = worker.Where(t => t.Coefficient > 0)
                        .GroupBy(x => x.Product.Id)
                        .Select(x => new ProductCoefficientItem
                        {
                            Product = x.First().Product,
                            CurrentCoefficient = x.First().Coefficient,
                            ProductSoldCount = x.Sum(f => f.Count),
                            OrdersCount = ordersCount
                        })
                        .OrderBy(x => x.CoefficientSatisfied)
                        .ThenBy(x => x.Product.Title)
                        .ToList()
                });
            }

            return models;
        }

        public async Task<PaginationIncomeObject<IngredientIncomeDto>> GenerateIngredientIncomeReport(DateTime from, DateTime to,
            int currentPage, int pageSize, int categoryId, int warehouseId, bool ignorePagination)
        {
            // Lines of canceled incomes are left out; categoryId and warehouseId 0 mean "all".
            var items = _dbContext.IncomeItems
                .Where(x => x.Income.IncomeStatus != IncomeStatus.Canceled)
                .Where(x => x.Income.Created >= from && x.Income.Created <= to)
                .WhereIf(warehouseId != 0, x => x.Income.WarehouseId == warehouseId)
                .WhereIf(categoryId != 0, x => x.Ingredient.IngredientCategoryIngredients.Any(c => c.IngredientCategoryId == categoryId));

            // The line amount is boxes times box price (as the provider balance is counted); the
            // count is in the ingredient's own unit.
            var grouped = items.GroupBy(x => x.IngredientId)
                .Select(x => new
                {
                    IngredientId = x.Key,
                    IncomeCount = x.Sum(t => t.Quantity),
                    Total = x.Sum(t => t.IncomedQuantity * t.Price)
                });

            var page = grouped.OrderByDescending(x => x.Total).AsQueryable();
            if (!ignorePagination)
                page = page.Skip((currentPage - 1) * pageSize).Take(pageSize);
            var rows = await page.ToListAsync();

            var ids = rows.Select(x => x.IngredientId).ToList();
            var ingredients = await _dbContext.Ingredients.AsNoTracking().Include(x => x.UnitType)
                .Where(x => ids.Contains(x.Id))
                .ToDictionaryAsync(x => x.Id, x => new IngredientDto
                {
                    Id = x.Id,
                    Title = x.Title,
                    UnitType = x.UnitType,
                    UnitTypeId = x.UnitTypeId,
                    IngredientType = x.IngredientType
                });

            return new PaginationIncomeObject<IngredientIncomeDto>
            {
                Items = rows.Select(x => new IngredientIncomeDto
                {
                    Ingredient = ingredients.GetValueOrDefault(x.IngredientId),
                    IncomeCount = x.IncomeCount,
                    Total = x.Total,
                    AveragePrice = x.IncomeCount != 0 ? Math.Round(x.Total / x.IncomeCount, 2) : 0
                }).ToList(),
                ItemsCount = await grouped.CountAsync(),
                TotalQuantity = await items.SumAsync(x => x.Quantity),
                TotalAmount = await items.SumAsync(x => x.IncomedQuantity * x.Price)
            };
        }
    }
}
