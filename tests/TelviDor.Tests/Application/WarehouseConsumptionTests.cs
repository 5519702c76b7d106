/*
 * Checks how the order outcome service and the ready-stock consumption code change stock counts.
 * Tests build a warehouse, ingredients, recipes and products through AppData, create an order
 * through the order service, run the write-off and, in the first test, the restore, then read
 * per-ingredient counts back with Counts. A recipe tied to an ingredient instead of a product
 * marks a semi-product, whose own recipe is expanded into its ingredients when written off. The
 * last test runs one order edit through two code paths, each against fresh rows.
 */
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Dtos;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Domain.Services;
using TelviDor.Shared.DTO;
using TelviDor.Tests.Server;
using TelviDor.WebApi.Extenstions;
using Xunit;

namespace TelviDor.Tests.Application
{
    /// <summary>Selling a product with a recipe writes its ingredients off the product's warehouse (IOrderOutcomeService).</summary>
    [Collection("server")]
    public class WarehouseConsumptionTests
    {
        /// <summary>
        /// Services of the shared server fixture; every test makes its own warehouse, so Counts
        /// sees only that test's rows.
        /// </summary>
        private readonly IServiceProvider _services;
        public WarehouseConsumptionTests(ServerFixture fixture) => _services = fixture.Services;

        [Fact]
        public async Task OrderOutcome_WritesOffRecipeIngredients_ExpandsSemiProductRecipe_RestoreGivesThemBack()
        {
            // Only flour gets a stock row (10 units); dough and water start with no row in this
            // warehouse.
            var warehouse = await _services.Add(new Warehouse { Title = "Kitchen" });
            var flour = await _services.Add(new Ingredient { Title = "Flour" });
            var dough = await _services.Add(new Ingredient { Title = "Dough" });
            var water = await _services.Add(new Ingredient { Title = "Water" });
            await _services.Add(new IngredientWarehouse { IngredientId = flour.Id, WarehouseId = warehouse.Id, Count = 10m });
            // The semi-product is written off by its own recipe: 0.5 water per 2 portions.
            await _services.Add(new Recipe { IngredientId = dough.Id, PortionYield = 2, TotalYield = 2, WriteOffMethod = WriteOffMethod.Ingredient,
                RecipeItems = new List<RecipeItem> { new() { IngredientId = water.Id, QuantityInPackaging = 0.5m } } });
            // The pie is bound to the Kitchen warehouse, so its ingredients are written off there.
            var pie = await _services.AddProduct(20m, warehouse.Id);
            // One portion per recipe, so each pie uses 0.3 flour and 0.2 dough.
            await _services.Add(new Recipe { ProductId = pie.Id, PortionYield = 1, TotalYield = 1,
                RecipeItems = new List<RecipeItem> { new() { IngredientId = flour.Id, QuantityInPackaging = 0.3m }, new() { IngredientId = dough.Id, QuantityInPackaging = 0.2m } } });
            // Sold four times, a product without a recipe changes no count.
            var noRecipe = await _services.AddProduct(5m, warehouse.Id);
            // The pie appears on two lines (2 and 1), whose consumption is added together as 3
            // pies.
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = await _services.AdminId(), OrderType = OrderType.TakeAway,
                OrderItems = new[] { AppData.Item(pie, 2), AppData.Item(pie, 1), AppData.Item(noRecipe, 4) }
            });

            // The write-off is also stored as an OrderOutCome with one item per ingredient,
            // checked below.
            await _services.Use<IOrderOutcomeService, OrderOutCome>(s => s.MakeOutcomeByOrderId(order.OrderId));

            // 3 pies: flour 3 * 0.3 = 0.9 from 10; dough 3 * 0.2 = 0.6 -> water 0.6 * 0.5 / 2 = 0.15 (new row, negative).
            var counts = await Counts(warehouse.Id);
            Assert.Equal(9.1m, counts[flour.Id]);
            Assert.Equal(-0.15m, counts[water.Id]);
            // The semi-product gets no row of its own; only its recipe's water is written off.
            Assert.False(counts.ContainsKey(dough.Id));
            var outcome = await _services.Db(db => db.OrderOutComes.Include(t => t.OrderOutComeItems).SingleAsync(t => t.OrderId == order.OrderId));
            // Totals are positive consumption while counts go down; flour comes first only because
            // it was added before water and ids rise with insertion.
            Assert.Equal(new[] { (flour.Id, 0.9m), (water.Id, 0.15m) },
                outcome.OrderOutComeItems.OrderBy(t => t.IngredientId).Select(t => (t.IngredientId, t.TotalConsumeCount)));

            // Use needs a result type, so the lambda returns 0 after the awaited restore.
            await _services.Use<IOrderOutcomeService, int>(async s => { await s.RestoreIngredientsAndSemiProductsByOrderId(order.OrderId); return 0; });

            counts = await Counts(warehouse.Id);
            // Flour returns to 10, and water returns to 0 while keeping the row the write-off
            // created.
            Assert.Equal((10m, 0m), (counts[flour.Id], counts[water.Id]));
            // Restoring also deletes the stored outcome.
            Assert.False(await _services.Db(db => db.OrderOutComes.AnyAsync(t => t.OrderId == order.OrderId)));
        }

        // A semi-product's share in a recipe of several portions is divided by that yield before the
        // semi-product's own recipe is applied.
        [Fact]
        public async Task OrderOutcome_SemiProductInARecipeOfSeveralPortions_IsDividedByItsYield()
        {
            // No stock row is seeded here, so water only appears as the negative row the write-off
            // creates.
            var warehouse = await _services.Add(new Warehouse { Title = "Kitchen" });
            var dough = await _services.Add(new Ingredient { Title = "Dough" });
            var water = await _services.Add(new Ingredient { Title = "Water" });
            await _services.Add(new Recipe { IngredientId = dough.Id, PortionYield = 2, TotalYield = 2, WriteOffMethod = WriteOffMethod.Ingredient,
                RecipeItems = new List<RecipeItem> { new() { IngredientId = water.Id, QuantityInPackaging = 0.5m } } });
            var pie = await _services.AddProduct(20m, warehouse.Id);
            // A recipe yielding four portions that uses 0.8 dough in total.
            await _services.Add(new Recipe { ProductId = pie.Id, PortionYield = 4, TotalYield = 4,
                RecipeItems = new List<RecipeItem> { new() { IngredientId = dough.Id, QuantityInPackaging = 0.8m } } });
            var order = await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = await _services.AdminId(), OrderType = OrderType.TakeAway, OrderItems = new[] { AppData.Item(pie, 2) }
            });

            await _services.Use<IOrderOutcomeService, OrderOutCome>(s => s.MakeOutcomeByOrderId(order.OrderId));

            // 2 pies of a recipe for 4: dough 2 * 0.8 / 4 = 0.4 -> water 0.4 * 0.5 / 2 = 0.1.
            Assert.Equal(-0.1m, (await Counts(warehouse.Id))[water.Id]);
        }

        // An order edit lowering a stored line from 5 to 3 gives the 2 back to the product's ready stock, through the
        // data service and through the server's extension alike.
        [Fact]
        public async Task ReadyStock_EditLoweringAStoredLine_GivesTheDifferenceBack()
        {
            // The first entry goes through the data service, the second through the context
            // extension; each loop pass makes its own product, stock row and order, so the second
            // pass does not see the first's changes.
            foreach (var edit in new Func<OrderItem, Task>[]
            {
                item => _services.Use<IReadyProductConsumptionDataService, IEnumerable<ReadyProductWarehouseDtos>>(s => s.ConsumeReadyProductsWhenUpdateOrder(new[] { item }, new List<OrderItemBase>())),
                item => _services.Db(db => db.ConsumeReadyProductsWhenUpdateOrder(new[] { item }, new List<OrderItemBase>()))
            })
            {
                var product = await _services.AddProduct(10m);
                // The order created next may consume from this stock, so the remainder is read
                // again before the edit rather than taken as 10.
                await _services.Add(new ReadyProductWarehouse { ProductId = product.Id, Remainder = 10m, IsActive = true, LastUpdated = DateTime.Now });
                var order = await _services.CreateOrder(new CreateOrderDto { WorkerId = await _services.AdminId(), OrderType = OrderType.TakeAway, OrderItems = new[] { AppData.Item(product, 5) } });
                var stored = await _services.Db(db => db.OrderItems.SingleAsync(t => t.OrderId == order.OrderId));
                Task<decimal> Remainder() => _services.Db(db => db.ReadyProductWarehouses.Where(t => t.ProductId == product.Id).Select(t => t.Remainder).SingleAsync());
                var before = await Remainder();

                // Only the new count 3 is sent; the old count 5 exists only in the stored line
                // this Id points to.
                await edit(new OrderItem { Id = stored.Id, OrderId = order.OrderId, ProductId = product.Id, Count = 3m });

                // 5 - 3 = 2 units go back to the ready stock.
                Assert.Equal(before + 2m, await Remainder());
            }
        }

        /// <summary>
        /// Maps each ingredient to its count in one warehouse; ToDictionaryAsync throws on a second
        /// row for the same ingredient, and a missing key means no row was written.
        /// </summary>
        private Task<Dictionary<int, decimal>> Counts(int warehouseId) =>
            _services.Db(db => db.IngredientWarehouses.Where(t => t.WarehouseId == warehouseId).ToDictionaryAsync(t => t.IngredientId, t => t.Count));
    }
}
