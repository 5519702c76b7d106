/*
 * Tests that capitalising ingredient incomes through IIncomeService updates self prices. Each
 * income writes an IngredientSelfPrice row, adds to the warehouse stock, and sets the ingredient's
 * AverageSelfPrice. Through a recipe, it also sets the SelfPrice of a product made from that
 * ingredient. Setup rows are added through AppData in separate scopes, the service then runs in
 * its own scope, and the results are read back from the database.
 */
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Server;
using Xunit;

namespace TelviDor.Tests.Application
{
    /// <summary>Self prices as an ingredient income sets them (IIncomeService with the price calculators).</summary>
    [Collection("server")]
    public class PriceCalculationTests
    {
        private readonly IServiceProvider _services;
        /// <summary>
        /// The fixture is shared by the server collection, so the database keeps rows from other
        /// tests; each test makes its own warehouse and ingredient and filters by their ids.
        /// </summary>
        public PriceCalculationTests(ServerFixture fixture) => _services = fixture.Services;

        // Each income averages the stock on hand with the goods that came, weighted by count; the
        // ingredient's average and the cost of a product made by recipe follow.
        [Fact]
        public async Task Income_WeightedAverageSelfPrice_FlowsToIngredientAndRecipeProduct()
        {
            var workerId = await _services.AdminId();
            var warehouse = await _services.Add(new Warehouse { Title = "Store" });
            var cheese = await _services.Add(new Ingredient { Title = "Cheese" });
            var toast = await _services.AddProduct(30m, warehouse.Id);
            await _services.Add(new Recipe { ProductId = toast.Id, PortionYield = 2, TotalYield = 2,
                RecipeItems = new List<RecipeItem> { new() { IngredientId = cheese.Id, QuantityInPackaging = 0.5m } } });

            // Each call sends one income with a single cheese line to the same warehouse, through
            // a new service scope.
            Task<Result<Income>> Capitalize(decimal quantity, decimal price) => _services.Use<IIncomeService, Result<Income>>(s => s.CapitializeIncome(new IncomeDto
            {
                Title = "In", Created = DateTime.Now, WorkerId = workerId, WarehouseId = warehouse.Id,
                IncomeItems = new[] { new IncomeItemDto { IngredientId = cheese.Id, Quantity = quantity, Price = price } }
            }));

            // The first income meets an empty stock, so its self price is simply its own price of
            // 80. The second is averaged with the 5 already on hand.
            Assert.True((await Capitalize(5m, 80m)).IsSuccess);
            Assert.True((await Capitalize(15m, 100m)).IsSuccess);

            // (5 * 80 + 15 * 100) / 20 = 95; the toast uses 0.5 per 2 portions: 95 * 0.25.
            var prices = await _services.Db(db => db.IngredientSelfPrices.Where(t => t.IngredientId == cheese.Id).OrderBy(t => t.Id).Select(t => t.Price).ToListAsync());
            // There is one self-price row per income, read in the order the incomes were made.
            Assert.Equal(new[] { 80m, 95m }, prices);
            // The stock is 5 + 15 = 20, held in a single row for this ingredient and warehouse;
            // SingleAsync would fail if a second row had been made.
            Assert.Equal(20m, await _services.Db(db => db.IngredientWarehouses.Where(t => t.IngredientId == cheese.Id).Select(t => t.Count).SingleAsync()));
            Assert.Equal(95m, await _services.Db(db => db.Ingredients.Where(t => t.Id == cheese.Id).Select(t => t.AverageSelfPrice).SingleAsync()));
            Assert.Equal(23.75m, await _services.Db(db => db.Products.Where(t => t.Id == toast.Id).Select(t => t.SelfPrice).SingleAsync()));
        }

        // One income with two lines of the same ingredient at different prices costs them by count.
        [Fact]
        public async Task Income_TwoLinesOfOneIngredient_AverageTheirPrices()
        {
            var workerId = await _services.AdminId();
            var warehouse = await _services.Add(new Warehouse { Title = "Store" });
            var milk = await _services.Add(new Ingredient { Title = "Milk" });

            var income = await _services.Use<IIncomeService, Result<Income>>(s => s.CapitializeIncome(new IncomeDto
            {
                Title = "In", Created = DateTime.Now, WorkerId = workerId, WarehouseId = warehouse.Id,
                IncomeItems = new[] { new IncomeItemDto { IngredientId = milk.Id, Quantity = 5m, Price = 80m }, new IncomeItemDto { IngredientId = milk.Id, Quantity = 15m, Price = 100m } }
            }));
            Assert.True(income.IsSuccess);

            // (5 * 80 + 15 * 100) / 20 = 95.
            var prices = await _services.Db(db => db.IngredientSelfPrices.Where(t => t.IngredientId == milk.Id).Select(t => t.Price).ToListAsync());
            // Both lines of the one income yield a single self-price row, not one row per line.
            Assert.Equal(95m, Assert.Single(prices));
        }
    }
}
