/*
 * Exercises server actions end to end: each test seeds rows through fixture.Services, calls a
 * controller action or a sync or websocket handler the way a client request would, and then reads
 * the database back to check stock counts, balances or stored rows. Every test in the "server"
 * collection shares one fixture, so seeded titles carry the per-test _tag suffix, and synced rows
 * get a random articul, to keep their rows apart from those of other tests. The small helpers
 * unwrap action results, resolve services from the request scope of a call, and read one warehouse
 * count. The stock tests all follow one pattern: seed a known count, run one action, assert the
 * new count, then undo it and assert the count is back.
 */
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.Services;
using Xunit;

namespace TelviDor.Tests.Server
{
    // Catalogue, marketplace menu and warehouse calls of the 009 client, through the
    // controllers as the server builds them, with the worker-id header the desktop app sends
    // (their HTTP routes are refused while the licence is expired; the plan filter does not run).
    [Collection("server")]
    public class CatalogWarehouseTests(ServerFixture fixture)
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own eight hex
        /// characters. Titles built from it let a test find exactly its own rows with SingleAsync,
        /// even though other tests' rows share the same tables.
        /// </summary>
        private readonly string _tag = Guid.NewGuid().ToString("N")[..8];

        /// <summary>
        /// Resolves from the HttpContext.RequestServices of the controller the fixture built, so
        /// the service comes from the same request scope as the action it is passed into.
        /// GetRequiredService throws if the type is not registered, which fails the test.
        /// </summary>
        private static T Service<T>(ControllerBase controller) => controller.HttpContext.RequestServices.GetRequiredService<T>();

        /// <summary>
        /// Fails the test if the action returned anything but a 200 with a body, such as
        /// BadRequestObjectResult or a bare OkResult. The cast then throws if the body is not of
        /// type T.
        /// </summary>
        private static T Value<T>(IActionResult result) => (T)Assert.IsType<OkObjectResult>(result).Value;

        /// <summary>
        /// Reads the count of one ingredient in one warehouse. SingleAsync throws when the pair has
        /// no row or more than one, so a test that seeded through WarehouseWithIngredient gets
        /// exactly its own row.
        /// </summary>
        private Task<decimal> Stock(int ingredientId, int warehouseId) => fixture.Services.Db(db =>
            db.IngredientWarehouses.Where(t => t.IngredientId == ingredientId && t.WarehouseId == warehouseId).Select(t => t.Count).SingleAsync());

        /// <summary>
        /// Seeds the three rows most stock tests start from and returns both ids. The
        /// IngredientWarehouse row is added last because it needs the ids the first two adds
        /// produce. The nested UnitType is added together with the ingredient.
        /// </summary>
        private async Task<(int Warehouse, int Ingredient)> WarehouseWithIngredient(decimal count)
        {
            // The titles carry _tag so searches by title, such as "I-" + _tag in the remainder
            // list, find only this test's rows.
            var warehouse = await fixture.Services.Add(new Warehouse { Title = "W-" + _tag });
            var ingredient = await fixture.Services.Add(new Ingredient { Title = "I-" + _tag, UnitType = new UnitType { Title = "U-" + _tag } });
            await fixture.Services.Add(new IngredientWarehouse { IngredientId = ingredient.Id, WarehouseId = warehouse.Id, Count = count });
            return (warehouse.Id, ingredient.Id);
        }

        /// <summary>
        /// Checks the route table first, then the marketplace chain group → category → product →
        /// modifier group. Each step uses the id returned or stored by the step before it.
        /// </summary>
        [Fact]
        public async Task MarketPlaceAndMap_AreRoutedUnderApiV1_AsEveryOtherController_AndModifierGroupsAreKeptPerMarketplace()
        {
            // The raw route text has its leading slash trimmed and is lowercased, so the Contains
            // checks below do not depend on how the route attributes are written. The spelling
            // "markertplace" is the route as the controller declares it.
            var routes = fixture.Services.GetRequiredService<EndpointDataSource>().Endpoints.OfType<RouteEndpoint>()
                .Select(t => t.RoutePattern.RawText.TrimStart('/').ToLowerInvariant()).ToHashSet();
            Assert.Contains("api/v1/markertplace/modifier-group", routes);
            Assert.Contains("api/v1/map/suggest", routes);
            Assert.Contains("api/v1/map/geocode", routes);

            var product = await fixture.Services.AddProduct(10m);
            // CreateGroup's result is not read, so the group's id is taken back from the database
            // by its tagged title.
            await fixture.Call<MarkertPlaceController, IActionResult>(c => c.CreateGroup(new MPGroupDto { Title = "MP-" + _tag }));
            var group = await fixture.Services.Db(db => db.MarketPlaceGroups.SingleAsync(t => t.Title == "MP-" + _tag));
            var category = Value<MPCategoryDto>(await fixture.Call<MarkertPlaceController, IActionResult>(c => c.CreateCategory(new MPCategoryDto { Title = "Drinks", MarketPlaceGroupId = group.Id })));
            var mpProduct = Value<MPProductDto>(await fixture.Call<MarkertPlaceController, IActionResult>(c => c.CreateProduct(new MPProductDto { Title = "Cola", Price = 5, CategoryId = category.Id, ProductId = product.Id })));
            await fixture.Call<MarkertPlaceController, IActionResult>(c => c.CreateModifierGroup(new MPProductModifierGroupDto { Title = "Size", MarketPlaceProductId = mpProduct.Id }));

            // Modifier groups are listed by marketplace group id. A single group named "Size"
            // whose MarketPlaceProduct is "Cola" shows the group is reached through the product
            // and its category in this marketplace group.
            var groups = await fixture.Call<MarkertPlaceController, IEnumerable<MPProductModifierGroupDto>>(c => c.GetAllModifierGroups(group.Id));
            Assert.Equal(("Size", "Cola"), groups.Select(t => (t.Title, t.MarketPlaceProduct)).Single());

            // A menu product need not be linked to a base product.
            var unlinked = Value<MPProductDto>(await fixture.Call<MarkertPlaceController, IActionResult>(c => c.CreateProduct(new MPProductDto { Title = "Water", Price = 2, CategoryId = category.Id })));
            // Product comes back null while Category is still filled, so the product DTO carries
            // its category title whether or not a base product is linked.
            Assert.Equal(("Drinks", null), (unlinked.Category, unlinked.Product));
        }

        /// <summary>
        /// Two updates are sent and the second has different values everywhere, including
        /// IgnoreLabelValidation set to true. The read must return only the second, and the table
        /// count of 1 shows the update overwrote the row rather than adding a new one.
        /// </summary>
        [Fact]
        public async Task TasnifSetting_IsKeptInOneRow_AndGivenBackAsSent()
        {
            // The one settings row of the server (nothing else reads it).
            Assert.IsType<OkObjectResult>(await fixture.Call<ApplicationSettingController, IActionResult>(c => c.UpdateTasnifSetting(new TasnifSetting { Url = "http://a/", Login = "l1", Password = "p1" }, Service<ITasnifSettingService>(c))));
            // Each call resolves ITasnifSettingService through the Service helper, from the same
            // request scope as the action it is passed into.
            Assert.IsType<OkObjectResult>(await fixture.Call<ApplicationSettingController, IActionResult>(c => c.UpdateTasnifSetting(new TasnifSetting { Url = "http://b/", Login = "l2", Password = "p2", IgnoreLabelValidation = true }, Service<ITasnifSettingService>(c))));

            var setting = await fixture.Call<ApplicationSettingController, TasnifSetting>(c => c.GetTasnifSetting(Service<ITasnifSettingService>(c)));
            Assert.Equal(("http://b/", "l2", "p2", true), (setting.Url, setting.Login, setting.Password, setting.IgnoreLabelValidation));
            // Counts the whole table rather than filtering by tag, so this relies on no other test
            // in the collection adding a settings row.
            Assert.Equal(1, await fixture.Services.Db(db => db.TasnifSettings.CountAsync()));
        }

        /// <summary>The sync cloud's answer to LoadMxikCodes, the one call the load makes.</summary>
        public class MxikSource : DispatchProxy
        {
            /// <summary>
            /// Set after the proxy is created and before the load runs. A null here would be handed
            /// on as the answer.
            /// </summary>
            public MxikContainerDto Codes;
            /// <summary>
            /// Ignores which interface method was called and its arguments, and answers with a
            /// completed task holding Codes. The proxy is therefore only correct for calls that
            /// expect a Task of MxikContainerDto.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => Task.FromResult(Codes);
        }

        /// <summary>
        /// The table starts as {0190 old, 0999 gone} and the list holds {0190 Bread, 0240 Milk}.
        /// Afterwards 0190 is renamed to Bread, 0240 is added and 0999 is removed, giving exactly
        /// two rows ordered by Value.
        /// </summary>
        [Fact]
        public async Task MxikPrefixes_LoadedFromTheSyncList_AreRenamedAddedAndRemoved()
        {
            // The load replaces the whole table by the list (other tests keep no prefixes).
            await fixture.Services.Add(new MxikPrefix { Value = "0190", Title = "old" });
            await fixture.Services.Add(new MxikPrefix { Value = "0999", Title = "gone" });
            // DispatchProxy.Create returns the object typed as the interface. The double cast
            // through object below reaches the MxikSource instance behind it so Codes can be set.
            var client = DispatchProxy.Create<ISynchronizationApiClient, MxikSource>();
            ((MxikSource)(object)client).Codes = new MxikContainerDto { MxikList = new[] { new MxikDto { Value = "0190", Title = "Bread" }, new MxikDto { Value = "0240", Title = "Milk" } } };

            // The scope is disposed when the test ends, by the using declaration.
            using var scope = fixture.CreateScope();
            // ActivatorUtilities takes the proxy as the ISynchronizationApiClient argument and
            // fills the cache's other constructor parameters from the scope. The load therefore
            // reads Codes instead of reaching the sync cloud.
            var cache = ActivatorUtilities.CreateInstance<MxikCacheService>(scope.ServiceProvider, client);
            Assert.IsType<OkObjectResult>(await fixture.Call<MxikPrefixController, IActionResult>(c => c.LoadMixk(), 1, null, cache));

            // Each row is projected as "Value Title" so a rename and a membership change can both
            // be checked with one sequence compare.
            var prefixes = await fixture.Services.Db(db => db.MxikPrefixes.OrderBy(t => t.Value).Select(t => t.Value + " " + t.Title).ToListAsync());
            Assert.Equal(new[] { "0190 Bread", "0240 Milk" }, prefixes);
        }

        /// <summary>
        /// The ingredient is held in two warehouses, 4 in the first and 6 in the second. A
        /// warehouse id of 0 must return both rows, and the second warehouse's id only its 6.
        /// </summary>
        [Fact]
        public async Task WarehouseStock_TheCurrentRemainderWithoutAWarehouse_AndTheStockList_GiveEveryWarehouse()
        {
            var (first, ingredient) = await WarehouseWithIngredient(4m);
            var second = await fixture.Services.Add(new Warehouse { Title = "W2-" + _tag });
            await fixture.Services.Add(new IngredientWarehouse { IngredientId = ingredient, WarehouseId = second.Id, Count = 6m });

            var all = await fixture.Call<WarehouseController, IEnumerable<IngredienWarehouseCountDto>>(c => c.GetWarehouseAndCurrentCount(0));
            // Rows are narrowed to this test's ingredient because the all-warehouses call also
            // returns other tests' stock. They are then sorted, since the row order is not part of
            // the check.
            Assert.Equal(new[] { 4m, 6m }, all.Where(t => t.Ingredient.Id == ingredient).Select(t => t.Count).Order());
            var one = await fixture.Call<WarehouseController, IEnumerable<IngredienWarehouseCountDto>>(c => c.GetWarehouseAndCurrentCount(second.Id));
            Assert.Equal(6m, Assert.Single(one).Count);

            // GetUnionedWarehouses: the list of every warehouse, no category, found by the title.
            var list = await fixture.Call<WarehouseController, TelviDor.Domain.Entities.DTO.PaginationObjectWithTotal<UnionedWarehousesDto>>(c => c.GetWarehouseRemainder(1, 20, 0, 0, "I-" + _tag, false, false));
            // Remainders are paired with warehouse titles and sorted by amount, giving (W-tag, 4)
            // then (W2-tag, 6). The search text "I-" + _tag keeps the page down to this
            // ingredient.
            Assert.Equal(new[] { ("W-" + _tag, 4m), ("W2-" + _tag, 6m) }, list.Items.Select(t => (t.WarehouseTitle, t.Remainder)).OrderBy(t => t.Remainder));
        }

        /// <summary>
        /// Provider balance 100 and account balance 500. A payment of 40 lowers both, to 60 and
        /// 460, and cancelling its transaction must restore exactly 100 and 500.
        /// </summary>
        [Fact]
        public async Task ProviderPayment_LowersTheProviderAndTheAccount_AndItsCancelGivesBoth()
        {
            var provider = await fixture.Services.Add(new Provider { Name = "Farm-" + _tag, Balance = 100m });
            var account = await fixture.Services.Add(new Account { Title = "A-" + _tag, Balance = 500m });

            var paid = Value<Result<ProviderDto>>(await fixture.Call<ProviderController, IActionResult>(c => c.MakePayment(new ProviderPaymentDto { ProviderId = provider.Id, AccountId = account.Id, Amount = 40m, Date = DateTime.Today, Comment = "pay" })));
            Assert.Equal(60m, paid.Value.Balance);
            // The transactions are read for today only. The single row carries the amount, the
            // account title and the worker name, and "Admin" is the worker the fixture's calls run
            // as.
            var transaction = Assert.Single(await fixture.Call<ProviderController, IEnumerable<ProviderPaymentTransactionDto>>(c => c.GetProviderPaymentTransactions(provider.Id, DateTime.Today, DateTime.Today)));
            Assert.Equal((40m, "A-" + _tag, "Admin"), (transaction.Amount, transaction.Account, transaction.WorkerName));
            Assert.Equal(460m, await fixture.Services.Db(db => db.Accounts.Where(t => t.Id == account.Id).Select(t => t.Balance).SingleAsync()));

            // The transaction id taken from the listing is the one CancelTransaction accepts.
            Assert.IsType<OkObjectResult>(await fixture.Call<ProviderController, IActionResult>(c => c.CancelTransaction(transaction.Id)));
            // Both balances are read in one Db callback, which returns them as a tuple.
            Assert.Equal((100m, 500m), await fixture.Services.Db(async db => (await db.Providers.Where(t => t.Id == provider.Id).Select(t => t.Balance).SingleAsync(), await db.Accounts.Where(t => t.Id == account.Id).Select(t => t.Balance).SingleAsync())));
        }

        /// <summary>
        /// Runs an income through its life cycle: it capitalizes 10 onto a stock of 0, is edited
        /// down to 7, and is cancelled back to 0. A later edit of the cancelled income must be
        /// refused.
        /// </summary>
        [Fact]
        public async Task Income_CapitalizeEditAndCancel_MoveTheStock()
        {
            var (warehouse, ingredient) = await WarehouseWithIngredient(0m);
            // Five minutes in the past, so the check below shows the edit keeps the original
            // Created and does not stamp a new time.
            var created = DateTime.Now.AddMinutes(-5);
            var income = Value<Result<Income>>(await fixture.Call<IncomeController, IActionResult>(c => c.CapitalizeIncomeToWarehouse(new IncomeDto
            {
                Title = "In-" + _tag, Created = created, WarehouseId = warehouse, IncomeItems = new[] { new IncomeItemDto { IngredientId = ingredient, Quantity = 10, Price = 5 } }
            }))).Value;
            Assert.Equal(10m, await Stock(ingredient, warehouse));

            // What UpdateWarehouseIncomeViewModel sends: the income id and its items, a removed one with -1.
            var items = new[] { new IncomeItemDto { Id = income.IncomeItems.Single().Id, IngredientId = ingredient, Quantity = 7, Price = 6 }, new IncomeItemDto { IngredientId = ingredient, Quantity = -1, Price = 1 } };
            // The edit returns a different income: edited.Id is read back as Active with the new
            // price of 6, while the original income.Id is read back as Canceled. The stock moves
            // from 10 to 7, not by a further 7.
            var edited = Value<Result<Income>>(await fixture.Call<IncomeController, IActionResult>(c => c.RecapitalizeIncome(new IncomeDto { Id = income.Id, Title = "In-" + _tag, IncomeItems = items }))).Value;
            Assert.Equal(7m, await Stock(ingredient, warehouse));
            var stored = await fixture.Call<IncomeController, IncomeDto>(c => c.GetIncomeHistory(edited.Id));
            Assert.Equal((warehouse, IncomeStatus.Active, 6m), (stored.WarehouseId, stored.IncomeStatus, Assert.Single(stored.IncomeItems).Price));
            // A 1 ms tolerance allows for the precision the database stores DateTime at.
            Assert.Equal(created, stored.Created, TimeSpan.FromMilliseconds(1));
            Assert.Equal(IncomeStatus.Canceled, (await fixture.Call<IncomeController, IncomeDto>(c => c.GetIncomeHistory(income.Id))).IncomeStatus);

            // The stock falls from 7 to 0 because the edited income is the only active one.
            Assert.IsType<OkObjectResult>(await fixture.Call<IncomeController, IActionResult>(c => c.CancelIncome(edited.Id)));
            Assert.Equal(0m, await Stock(ingredient, warehouse));
            // A cancelled income is not edited: nothing is capitalized again.
            Assert.IsType<BadRequestObjectResult>(await fixture.Call<IncomeController, IActionResult>(c => c.RecapitalizeIncome(new IncomeDto { Id = edited.Id, IncomeItems = items })));
            Assert.Equal(0m, await Stock(ingredient, warehouse));
        }

        /// <summary>
        /// The stock goes 20 → 17 after a writeoff of 3, and back to 20 on cancel. A second cancel
        /// of the same id returns a bare BadRequestResult and must not add the 3 again.
        /// </summary>
        [Fact]
        public async Task IngredientWriteoff_CreateAndCancel_MoveTheStock()
        {
            var (warehouse, ingredient) = await WarehouseWithIngredient(20m);
            await fixture.Call<IngredientWriteoffController, IActionResult>(c => c.Create(new IngredientWriteoffDto { Ingredient = new IngredientDto { Id = ingredient }, WarehouseId = warehouse, WriteoffCount = 3, Comment = _tag }));
            Assert.Equal(17m, await Stock(ingredient, warehouse));

            // Create's result is not read, so the writeoff id is found by its Comment, which is
            // set to _tag.
            var id = await fixture.Services.Db(db => db.IngredientWriteoffs.Where(t => t.Comment == _tag).Select(t => t.Id).SingleAsync());
            Assert.IsType<OkObjectResult>(await fixture.Call<IngredientWriteoffController, IActionResult>(c => c.Cancel(id)));
            Assert.Equal(20m, await Stock(ingredient, warehouse));
            Assert.IsType<BadRequestResult>(await fixture.Call<IngredientWriteoffController, IActionResult>(c => c.Cancel(id)));
            Assert.Equal(20m, await Stock(ingredient, warehouse));
        }

        /// <summary>
        /// The inventory is first created empty for the warehouse, then counted and accepted with
        /// an actual count of 18 against 20 (WriteoffCount -2). This sets the stock to 18, and
        /// cancelling returns it to 20.
        /// </summary>
        [Fact]
        public async Task Inventory_CreateAcceptAndCancel_MoveTheStock_AndTheInventorySheetSetsTheCountedStock()
        {
            var (warehouse, ingredient) = await WarehouseWithIngredient(20m);
            await fixture.Call<InventoryController, IActionResult>(c => c.CreateInventory(new CreateInventoryRequest { WarehouseId = warehouse }));
            // CreateInventory's result is not read; SingleAsync finds the one inventory of this
            // test's fresh warehouse.
            var id = await fixture.Services.Db(db => db.InventoryWriteoffs.Where(t => t.WarehouseId == warehouse).Select(t => t.Id).SingleAsync());
            var counted = new InventoryWriteoffDto { Id = id, InventoryStatus = InventoryStatus.Accepted, Items = new[] { new InventoryWriteoffItemDto { IngredientId = ingredient, ActualCount = 18, WarehouseCount = 20, WriteoffCount = -2 } } };
            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryController, IActionResult>(c => c.ManageInventory(id, counted)));
            Assert.Equal(18m, await Stock(ingredient, warehouse));
            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryController, IActionResult>(c => c.CancelInventory(id)));
            Assert.Equal(20m, await Stock(ingredient, warehouse));

            // IInventoryWriteoffApiService.Create/Update (CreateUpdateInventaryViewModel): the counts become the stock.
            var sheet = new InventoryWriteoffDto { Comment = _tag, WorkerId = await fixture.Services.AdminId(), Items = new[] { new InventoryWriteoffItemDto { IngredientId = ingredient, ActualCount = 15, WarehouseCount = 20, WriteoffCount = -5 } } };
            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryWriteoffController, IActionResult>(c => c.Create(sheet)));
            Assert.Equal(15m, await Stock(ingredient, warehouse));
        }

        /// <summary>
        /// Two prices are added and the first page is asked for with room for 1000 rows. ItemsCount
        /// must equal the rows returned, and both seeded prices must appear, filtered out of other
        /// tests' rows and in the order they were added.
        /// </summary>
        [Fact]
        public async Task DeliveryPrices_AreListedByPage()
        {
            await fixture.Services.Add(new DeliveryPrice { Price = 9001m });
            await fixture.Services.Add(new DeliveryPrice { Price = 9002m });
            var page = await fixture.Call<DeliveryPriceController, TelviDor.Domain.Entities.DTO.PaginationObject<DeliveryPrice>>(c => c.Get(1, 1000));
            Assert.Equal(page.ItemsCount, page.Items.Count());
            Assert.Equal(new[] { 9001m, 9002m }, page.Items.Select(t => t.Price).Where(t => t is 9001m or 9002m));
        }

        /// <summary>
        /// The token sent with the call identifies the calling screen. The check reads the terminal
        /// back with AsNoTracking, as stored, and expects ConnectionId null and IsActive false.
        /// </summary>
        [Fact]
        public async Task KdsRelease_FreesTheSeatOfTheCallingScreen()
        {
            var terminal = await fixture.Services.Add(new Terminal { Title = "KDS", Token = "kds-" + _tag, IsKDS = true, IsActive = true, ConnectionId = "c-" + _tag });
            Assert.IsType<OkObjectResult>(await fixture.Call<KDSController, IActionResult>(c => c.ReleaseSlot(Service<ITerminalService>(c)), 1, terminal.Token));
            var released = await fixture.Services.Db(db => db.Terminals.AsNoTracking().SingleAsync(t => t.Id == terminal.Id));
            Assert.Equal((null, false), (released.ConnectionId, released.IsActive));
        }

        /// <summary>
        /// The recipe hangs off a product, and the search by the product's title finds exactly it.
        /// After DeleteRecipe, which answers a bare OkResult, the same search is empty.
        /// </summary>
        [Fact]
        public async Task Recipes_AreListedShownAndDeleted_AndAProductIsReadByItsId()
        {
            var product = await fixture.Services.AddProduct(10m);
            var ingredient = await fixture.Services.Add(new Ingredient { Title = "R-" + _tag });
            var recipe = await fixture.Services.Add(new Recipe { ProductId = product.Id, Created = DateTime.Now, RecipeItems = new List<RecipeItem> { new() { IngredientId = ingredient.Id, QuantityInPackaging = 0.2m } } });

            var page = await fixture.Call<RecipeController, TelviDor.Domain.Entities.DTO.PaginationObject<RecipeDto>>(c => c.GetRecipes(1, 10, product.Title));
            Assert.Equal(recipe.Id, Assert.Single(page.Items).Id);
            var shown = Value<RecipeDto>(await fixture.Call<RecipeController, IActionResult>(c => c.GetRecipeWithProducts(recipe.Id)));
            // Each recipe item carries its ingredient, whose title and quantity per packaging come
            // back as seeded (0.2).
            Assert.Equal(("R-" + _tag, 0.2m), shown.RecipeItems.Select(t => (t.Ingredient.Title, t.QuantityInPackaging)).Single());
            Assert.Equal(product.Title, Value<GetProductDto>(await fixture.Call<ProductController, IActionResult>(c => c.GetProductDto(product.Id))).Title);

            Assert.IsType<OkResult>(await fixture.Call<RecipeController, IActionResult>(c => c.DeleteRecipe(recipe.Id)));
            Assert.Empty((await fixture.Call<RecipeController, TelviDor.Domain.Entities.DTO.PaginationObject<RecipeDto>>(c => c.GetRecipes(1, 10, product.Title))).Items);
        }

        [Fact]
        public async Task ReadyProduct_OneProductSentWithoutAWorker_IsAddedByTheHeaderWorker()
        {
            var product = await fixture.Services.AddProduct(10m);
            var request = new CreateReadyProductFromIngredientRequest { ReadyProductWarehouses = new[] { new ReadyProductWarehouse { ProductId = product.Id, Remainder = 4, IsActive = true } } };
            Assert.IsType<OkResult>(await fixture.Call<ReadyProductWarehouseController, IActionResult>(c => c.CreateOrUpdateReadyProduct(request)));
            // The same request object is sent again with only the remainder changed, so the second
            // call is an update of the row the first created.
            request.ReadyProductWarehouses.Single().Remainder = 2;
            Assert.IsType<OkResult>(await fixture.Call<ReadyProductWarehouseController, IActionResult>(c => c.CreateOrUpdateReadyProduct(request)));

            Assert.Equal(6m, await fixture.Services.Db(db => db.ReadyProductWarehouses.Where(t => t.ProductId == product.Id).Select(t => t.Remainder).SingleAsync()));
            var admin = await fixture.Services.AdminId();
            Assert.Equal(new[] { admin, admin }, await fixture.Services.Db(db => db.ReadyProductCreations.Where(t => t.ReadyProductCreationItems.Any(i => i.ProductId == product.Id)).Select(t => t.WorkerId).ToListAsync()));
        }

        /// <summary>
        /// This recipe hangs off an ingredient (IngredientId) instead of a product. With no search
        /// text, the first page of up to 1000 must include it, and showing it must give its milk
        /// item at 0.3.
        /// </summary>
        [Fact]
        public async Task Recipes_OfASemiProduct_AreListedAndShown()
        {
            var semi = await fixture.Services.Add(new Ingredient { Title = "S-" + _tag });
            var milk = await fixture.Services.Add(new Ingredient { Title = "M-" + _tag });
            var recipe = await fixture.Services.Add(new Recipe { IngredientId = semi.Id, Created = DateTime.Now, RecipeItems = new List<RecipeItem> { new() { IngredientId = milk.Id, QuantityInPackaging = 0.3m } } });

            var page = await fixture.Call<RecipeController, TelviDor.Domain.Entities.DTO.PaginationObject<RecipeDto>>(c => c.GetRecipes(1, 1000));
            Assert.Contains(page.Items, t => t.Id == recipe.Id);
            var shown = Value<RecipeDto>(await fixture.Call<RecipeController, IActionResult>(c => c.GetRecipeWithProducts(recipe.Id)));
            Assert.Equal(("M-" + _tag, 0.3m), shown.RecipeItems.Select(t => (t.Ingredient.Title, t.QuantityInPackaging)).Single());
        }

        /// <summary>
        /// The same two-warehouse seed as the stock test above (4 and 6), but here each row must
        /// also carry its own WarehouseId, so the pairs sorted by count are (first, 4) and (second,
        /// 6).
        /// </summary>
        [Fact]
        public async Task CurrentRemainder_OfEveryWarehouse_GivesEachRowItsWarehouse()
        {
            var (first, ingredient) = await WarehouseWithIngredient(4m);
            var second = await fixture.Services.Add(new Warehouse { Title = "W2-" + _tag });
            await fixture.Services.Add(new IngredientWarehouse { IngredientId = ingredient, WarehouseId = second.Id, Count = 6m });

            var all = await fixture.Call<WarehouseController, IEnumerable<IngredienWarehouseCountDto>>(c => c.GetWarehouseAndCurrentCount(0));
            Assert.Equal(new[] { (first, 4m), (second.Id, 6m) }, all.Where(t => t.Ingredient.Id == ingredient).Select(t => (t.WarehouseId, t.Count)).OrderBy(t => t.Count));
        }

        /// <summary>
        /// The self prices are 9500, 700 and 3000. Created with 1 borscht, 3 bread and 1 salad, the
        /// combo costs 9500 + 2100 + 3000 = 14600. Edited to 2 borscht and 1 bread, it must cost
        /// 19000 + 700 = 19700, not the 14600 the edit carries.
        /// </summary>
        [Fact]
        public async Task Combo_EditedToOtherItems_TakesTheSelfPriceOfItsNewItems()
        {
            var category = await fixture.Services.Add(new ProductCategory { Title = "Combo-" + _tag, InSale = true });
            var warehouse = await fixture.Services.Add(new Warehouse { Title = "W-" + _tag });
            // Each part is a plain product in the combo's category, with a tagged title and a
            // given SelfPrice.
            Task<Product> Item(string title, decimal selfPrice) => fixture.Services.Add(new Product { Title = title + "-" + _tag, SelfPrice = selfPrice, ProductCategoryId = category.Id });
            var (borscht, bread, salad) = (await Item("Borscht", 9500m), await Item("Bread", 700m), await Item("Salad", 3000m));
            // Reads the combo by its tagged title with AsNoTracking, so every call sees the row as
            // it is stored after the last action.
            Task<Product> Combo() => fixture.Services.Db(db => db.Products.AsNoTracking().SingleAsync(t => t.Title == "Combo-" + _tag));

            // What the desktop app sends: the combo's items as id and count; the edit carries the self price it showed.
            var combo = new ProductDto { Title = "Combo-" + _tag, IsCombo = true, ProductCategoryId = category.Id, WarehouseId = warehouse.Id, PrintersIds = new int[0], ProductComboItemsId = new[] { new IdAndCount<decimal> { Id = borscht.Id, Count = 1 }, new IdAndCount<decimal> { Id = bread.Id, Count = 3 }, new IdAndCount<decimal> { Id = salad.Id, Count = 1 } } };
            await fixture.Call<ProductController, IActionResult>(c => c.CreateProduct(combo));
            var created = await Combo();
            Assert.Equal(borscht.SelfPrice + 3 * bread.SelfPrice + salad.SelfPrice, created.SelfPrice);

            // Id makes the call an update of the stored combo. SelfPrice is set to the old total,
            // as the desktop app would send it, so the assertion shows the server recomputes it.
            combo.Id = created.Id;
            combo.SelfPrice = created.SelfPrice;
            combo.ProductComboItemsId = new[] { new IdAndCount<decimal> { Id = borscht.Id, Count = 2 }, new IdAndCount<decimal> { Id = bread.Id, Count = 1 } };
            Assert.IsType<OkObjectResult>(await fixture.Call<ProductController, IActionResult>(c => c.UpdateProduct(combo)));
            Assert.Equal(2 * borscht.SelfPrice + bread.SelfPrice, (await Combo()).SelfPrice);
        }

        // The sync cloud's product message naming a combo component the server does not hold is refused, and the
        // combo keeps the items it had.
        [Fact]
        public async Task ComboMessage_WithAnUnknownComponent_KeepsTheComboItems()
        {
            // The combo is seeded holding 2 of bread. The message names the same combo but lists
            // one component whose SyncId matches no product.
            var category = await fixture.Services.Add(new ProductCategory { Title = "Combo-" + _tag, InSale = true });
            var bread = await fixture.Services.Add(new Product { Title = "Bread-" + _tag, SyncId = Guid.NewGuid(), ProductCategoryId = category.Id });
            var combo = await fixture.Services.Add(new Product { Title = "Combo-" + _tag, SyncId = Guid.NewGuid(), IsCombo = true, ProductCategoryId = category.Id, ProductComboItems = new List<ProductComboItem> { new() { ComboItemId = bread.Id, Count = 2 } } });

            var handler = fixture.Services.GetRequiredService<TelviDor.WebApi.Services.WebSocket.Handlers.ISynchronizationWebsocketCRUDMessageHandler>();
            // The handler is called directly from the root provider, not through a controller, and
            // must throw ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => handler.HandleProduct(new TelviDor.Shared.Websocket.WebsocketProduct
            {
                SyncId = combo.SyncId, ProductCategorySyncId = category.SyncId, Title = "Combo-" + _tag, IsCombo = true,
                ComboItems = new[] { new TelviDor.Shared.Websocket.WebsocketComboItem { ComboProductSyncId = Guid.NewGuid(), Count = 1 } }
            }));
            // After the refusal the combo's items are still the single (bread, 2), so none of the
            // stored items were removed before the error.
            var items = await fixture.Services.Db(db => db.ProductComboItems.Where(t => t.ProductId == combo.Id).Select(t => new { t.ComboItemId, t.Count }).ToListAsync());
            Assert.Equal(new[] { (bread.Id, 2m) }, items.Select(t => (t.ComboItemId, t.Count)));
        }

        // The sync cloud's category message without an image deletes the category's image file, and the category
        // no longer names it.
        [Fact]
        public async Task CategoryMessage_WithNoImage_LeavesTheCategoryWithoutItsDeletedImage()
        {
            // The category is seeded with an image path; the message carries the same SyncId with
            // Image null.
            var category = await fixture.Services.Add(new ProductCategory { Title = "Cat-" + _tag, SyncId = Guid.NewGuid(), InSale = true, Image = "/img/cat-" + _tag + ".png" });

            var handler = fixture.Services.GetRequiredService<TelviDor.WebApi.Services.WebSocket.Handlers.ISynchronizationWebsocketCRUDMessageHandler>();
            await handler.HandleCategory(new TelviDor.Shared.Websocket.WebsocketCategory { SyncId = category.SyncId, Title = "Cat-" + _tag, InSale = true, Image = null });
            Assert.Null(await fixture.Services.Db(db => db.ProductCategories.Where(t => t.Id == category.Id).Select(t => t.Image).SingleAsync()));
        }

        /// <summary>
        /// Flour starts at 10 in one warehouse. Accepting the production takes the item's
        /// TotalCount of 3 (RecipeCount 1.5 times ContainerQuantity 2), leaving 7, and the dough
        /// warehouse shows 4. Saving the same accepted container again must leave 7 and 4.
        /// </summary>
        [Fact]
        public async Task SemiProduct_AcceptedAndSavedAgain_MovesTheStockOnce()
        {
            var (from, flour) = await WarehouseWithIngredient(10m);
            var to = await fixture.Services.Add(new Warehouse { Title = "W2-" + _tag });
            var dough = await fixture.Services.Add(new Ingredient { Title = "D-" + _tag });
            await fixture.Services.Add(new Recipe { IngredientId = dough.Id, Created = DateTime.Now, PortionYield = 2, TotalYield = 2, RecipeItems = new List<RecipeItem> { new() { IngredientId = flour, QuantityInPackaging = 1.5m } } });
            var dto = new SemiProductContainerDto
            {
                Accept = true, AcceptedDate = DateTime.Now, FromWarehouseId = from, ToWarehouseId = to.Id,
                SemiProductCreations = new List<SemiProductCreationDto> { new() { IngredientId = dough.Id, ContainerQuantity = 2, SemiProductCreationItems = new List<SemiProductCreationItemDto> { new() { IngredientId = flour, TotalCount = 3, RecipeCount = 1.5m } } } }
            };
            Assert.IsType<OkObjectResult>(await fixture.Call<SemiProductCreationController, IActionResult>(c => c.CreateSemiProducts(dto)));
            Assert.Equal((7m, 4m), (await Stock(flour, from), await Stock(dough.Id, to.Id)));

            // Saved again with the ids of the stored container and production, still accepted.
            var stored = await fixture.Services.Db(db => db.SemiProductCreations.Where(t => t.IngredientId == dough.Id).Select(t => new { t.SemiProductCreationContainerId, t.Id }).SingleAsync());
            (dto.Id, dto.SemiProductCreations.Single().Id) = (stored.SemiProductCreationContainerId, stored.Id);
            Assert.IsType<OkObjectResult>(await fixture.Call<SemiProductCreationController, IActionResult>(c => c.CreateSemiProducts(dto)));
            Assert.Equal((7m, 4m), (await Stock(flour, from), await Stock(dough.Id, to.Id)));
            // One Creation self-price row for the container id shows the repeated save did not
            // record a second one.
            Assert.Equal(1, await fixture.Services.Db(db => db.IngredientSelfPrices.CountAsync(t => t.ModelType == IngredientSelfPriceModelType.Creation && t.ModelId == dto.Id)));
        }

        // A category is kept while an ingredient in it is used by a semi-product creation.
        [Fact]
        public async Task IngredientCategory_WithAnIngredientUsedInASemiProductCreation_IsNotDeleted()
        {
            var dough = await fixture.Services.Add(new Ingredient { Title = "D-" + _tag });
            var category = await fixture.Services.Add(new IngredientCategory { Title = "K-" + _tag });
            var flour = await fixture.Services.Add(new Ingredient { Title = "F-" + _tag, IngredientCategoryIngredients = new List<IngredientCategoryIngredient> { new() { IngredientCategoryId = category.Id } } });
            await fixture.Services.Add(new SemiProductCreationContainer
            {
                CreatedAt = DateTime.Now, WorkerId = await fixture.Services.AdminId(),
                SemiProductCreationItems = new List<SemiProductCreation> { new() { IngredientId = dough.Id, SemiProductCreationItems = new List<SemiProductCreationItem> { new() { IngredientId = flour.Id } } } }
            });

            Assert.IsType<BadRequestResult>(await fixture.Call<IngredientCategoryController, IActionResult>(c => c.DeleteIngredientCategory(category.Id)));
            Assert.False(await fixture.Services.Db(db => db.IngredientCategories.Where(t => t.Id == category.Id).Select(t => t.IsDeleted).SingleAsync()));
        }

        /// <summary>
        /// Two lines for the same product, quantities 3 and 2, when the product has no stop-list
        /// row yet. They must end as one active row with a remainder of 5, not two rows.
        /// </summary>
        [Fact]
        public async Task StopListDocument_TwoItemsOfAProductWithoutARow_GiveOneActiveRow()
        {
            var product = await fixture.Services.AddProduct(10m);
            var document = new CreateStopListDocumentDto { Items = new List<CreateReadyProductDocumentItemDto> { new() { ProductId = product.Id, Quantity = 3 }, new() { ProductId = product.Id, Quantity = 2 } } };
            Assert.IsType<OkObjectResult>(await fixture.Call<StopListController, IActionResult>(c => c.CreateAndAcceptDocument(document)));
            Assert.Equal(new[] { 5m }, await fixture.Services.Db(db => db.ProductsStopList.Where(t => t.ProductId == product.Id && t.IsActive).Select(t => t.Remainder).ToListAsync()));
        }

        /// <summary>
        /// One random articul is used as the id of the warehouse, the ingredient and the writeoff
        /// alike, matching how the sync messages name rows. The count goes 20 → 17 → 20 through
        /// create and cancel, and a later edit to 5 must leave it at 20.
        /// </summary>
        [Fact]
        public async Task SyncedWriteoff_EditedAfterItsCancel_LeavesTheStock()
        {
            // Random.Shared.Next excludes its upper bound, so int.MaxValue is never drawn. The
            // lower bound keeps the value above the small articuls rows may already carry.
            var articul = Random.Shared.Next(1_000_000, int.MaxValue);
            var warehouse = await fixture.Services.Add(new Warehouse { Title = "W-" + _tag, ArticulId = articul });
            var ingredient = await fixture.Services.Add(new Ingredient { Title = "I-" + _tag, ArticulId = articul });
            await fixture.Services.Add(new IngredientWarehouse { IngredientId = ingredient.Id, WarehouseId = warehouse.Id, Count = 20m });
            // The sync messages name the worker by articul, so the worker's ArticulId is looked up
            // by code.
            var worker = await fixture.Services.Db(db => db.Workers.Where(t => t.Code == "1234").Select(t => t.ArticulId).FirstAsync());
            Task<Result<IngredientWriteoff>> Sync(Func<ISynchronizationIngredientWriteoffHandler, Task<Result<IngredientWriteoff>>> call) => fixture.Services.Use(call);

            Assert.True((await Sync(s => s.CreateWriteoff(new Telvidor.Application.Contract.Models.SynchronizationIngredientWriteoff { Id = articul, IngredientId = articul, WarehouseId = articul, WorkerId = worker, Count = 3 }))).IsSuccess);
            Assert.True((await Sync(s => s.CancelWriteoff(new Telvidor.Application.Contract.Models.SynchronizationCancel { EntityId = articul, WorkerId = worker }))).IsSuccess);
            Assert.Equal(20m, await Stock(ingredient.Id, warehouse.Id));

            // The edit's result is not asserted; only the stock that follows it is.
            await Sync(s => s.EditWriteoff(new Telvidor.Application.Contract.Models.SynchronizationIngredientWriteoffEditDto { Id = articul, Count = 5 }));
            Assert.Equal(20m, await Stock(ingredient.Id, warehouse.Id));
        }

        [Fact]
        public async Task Recipe_DeletedByTheSyncMessage_IsRemoved()
        {
            var milk = await fixture.Services.Add(new Ingredient { Title = "M-" + _tag });
            var product = await fixture.Services.Add(new Product { Title = "P-" + _tag, Price = 10, ArticulId = Random.Shared.Next(1_000_000, int.MaxValue), ProductCategory = new ProductCategory { Title = "C-" + _tag } });
            var recipe = await fixture.Services.Add(new Recipe { ProductId = product.Id, Created = DateTime.Now, RecipeItems = new List<RecipeItem> { new() { IngredientId = milk.Id, QuantityInPackaging = 0.3m } } });

            // The websocket recipe names the product by its ArticulId, not its Id. IsDeleted true
            // with an empty item list must succeed, and result.Message is shown if it does not.
            var result = await fixture.Services.Use<IWebsocketCRUDService, Result>(s => s.HandleRecipe(new TelviDor.Shared.Websocket.WebsocketRecipe { ProductId = product.ArticulId, IsDeleted = true, RecipeItems = new List<TelviDor.Shared.Websocket.WebsocketRecipeItem>() }));
            Assert.True(result.IsSuccess, result.Message);
            Assert.False(await fixture.Services.Db(db => db.Recipes.AnyAsync(t => t.Id == recipe.Id)));
        }

        /// <summary>
        /// First an accepted count (18) and then a removal of its item take the stock from 18 back
        /// to 20. Then an accepted count of 17 sets 17, and saving that item again under status
        /// Created takes the 3 back, returning the stock to 20.
        /// </summary>
        [Fact]
        public async Task Inventory_AcceptedCount_ItemRemovedOrSavedAsCreated_TakesBackTheStockItApplied()
        {
            var (warehouse, ingredient) = await WarehouseWithIngredient(20m);
            await fixture.Call<InventoryController, IActionResult>(c => c.CreateInventory(new CreateInventoryRequest { WarehouseId = warehouse }));
            var id = await fixture.Services.Db(db => db.InventoryWriteoffs.Where(t => t.WarehouseId == warehouse).Select(t => t.Id).SingleAsync());
            // Builds the request body for this inventory with a given status and its single item.
            InventoryWriteoffDto Count(InventoryStatus status, InventoryWriteoffItemDto item) => new() { Id = id, InventoryStatus = status, Items = new[] { item } };
            // Reads the single item of this inventory. Each ManageInventory call here leaves one
            // item, so SingleAsync holds.
            Task<int> ItemId() => fixture.Services.Db(db => db.InventoryWriteoffItems.Where(t => t.InventoryWriteoffId == id).Select(t => t.Id).SingleAsync());

            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryController, IActionResult>(c => c.ManageInventory(id, Count(InventoryStatus.Accepted, new InventoryWriteoffItemDto { IngredientId = ingredient, ActualCount = 18, WarehouseCount = 20, WriteoffCount = -2 }))));
            // Only the Id and IsDeleted matter here; the counts are left at their defaults.
            var removed = new InventoryWriteoffItemDto { Id = await ItemId(), IngredientId = ingredient, IsDeleted = true };
            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryController, IActionResult>(c => c.ManageInventory(id, Count(InventoryStatus.Accepted, removed))));
            Assert.Equal(20m, await Stock(ingredient, warehouse));

            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryController, IActionResult>(c => c.ManageInventory(id, Count(InventoryStatus.Accepted, new InventoryWriteoffItemDto { IngredientId = ingredient, ActualCount = 17, WarehouseCount = 20, WriteoffCount = -3 }))));
            Assert.Equal(17m, await Stock(ingredient, warehouse));
            var draft = new InventoryWriteoffItemDto { Id = await ItemId(), IngredientId = ingredient, ActualCount = 17, WarehouseCount = 20, WriteoffCount = -3 };
            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryController, IActionResult>(c => c.ManageInventory(id, Count(InventoryStatus.Created, draft))));
            Assert.Equal(20m, await Stock(ingredient, warehouse));
        }

        /// <summary>
        /// The sheet sets the stock to 15, and deleting it (NoContentResult) returns it to 20. An
        /// update of the deleted sheet with an actual count of 12 must be refused, and the stock
        /// stays at 20.
        /// </summary>
        [Fact]
        public async Task InventorySheet_Deleted_IsNotEditedAgain()
        {
            var (warehouse, ingredient) = await WarehouseWithIngredient(20m);
            var worker = await fixture.Services.AdminId();
            var sheet = new InventoryWriteoffDto { Comment = _tag, WorkerId = worker, Items = new[] { new InventoryWriteoffItemDto { IngredientId = ingredient, ActualCount = 15, WarehouseCount = 20, WriteoffCount = -5 } } };
            Assert.IsType<OkObjectResult>(await fixture.Call<InventoryWriteoffController, IActionResult>(c => c.Create(sheet)));
            // The item is found through its sheet's Comment, which is set to _tag; its
            // InventoryWriteoffId and Id are reused for the delete and the edit.
            var item = await fixture.Services.Db(db => db.InventoryWriteoffItems.AsNoTracking().SingleAsync(t => t.InventoryWriteoff.Comment == _tag));
            Assert.IsType<NoContentResult>(await fixture.Call<InventoryWriteoffController, IActionResult>(c => c.DeleteInventory(item.InventoryWriteoffId, worker)));
            Assert.Equal(20m, await Stock(ingredient, warehouse));

            var edit = new InventoryWriteoffDto { Id = item.InventoryWriteoffId, Comment = _tag, WorkerId = worker, Items = new[] { new InventoryWriteoffItemDto { Id = item.Id, IngredientId = ingredient, ActualCount = 12, WarehouseCount = 20, WriteoffCount = -8 } } };
            Assert.IsType<BadRequestResult>(await fixture.Call<InventoryWriteoffController, IActionResult>(c => c.Update(edit)));
            Assert.Equal(20m, await Stock(ingredient, warehouse));
        }

        [Fact]
        public async Task EmptyImageCleanup_KeepsThePhotoWhoseFileIsOnDisk_AndRemovesTheOneWithout()
        {
            var product = await fixture.Services.AddProduct(10m);
            // The file is written into the img folder under the web root, which must already
            // exist, or WriteAllBytesAsync throws. One byte is enough for the file to exist.
            var webRoot = fixture.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.IWebHostEnvironment>().WebRootPath;
            await File.WriteAllBytesAsync(Path.Combine(webRoot, "img", _tag + ".png"), new byte[] { 1 });
            var kept = await fixture.Services.Add(new ProductPhoto { ProductId = product.Id, PhotoPath = "/img/" + _tag + ".png" });
            // This photo points at a path the test never writes, so it has no file on disk.
            var missing = await fixture.Services.Add(new ProductPhoto { ProductId = product.Id, PhotoPath = "/img/gone-" + _tag + ".png" });

            // ClearEmptyImages returns no value, so the lambda returns true to give the fixture's
            // call a result type.
            await fixture.Call<ProductController, bool>(async c => { await c.ClearEmptyImages(); return true; });
            // Only the two ids seeded here are read, and exactly the one whose file exists must
            // remain.
            Assert.Equal(new[] { kept.Id }, await fixture.Services.Db(db => db.ProductPhotos.Where(t => t.Id == kept.Id || t.Id == missing.Id).Select(t => t.Id).ToListAsync()));
        }

        [Fact]
        public async Task CreateProduct_WhoseSaveFails_IsRefusedAndNotStored()
        {
            // The category id is one the test never creates, so the save is expected to fail. The
            // empty printer and combo lists are filled so that only the category can make it fail.
            var product = new ProductDto { Title = "Bad-" + _tag, ProductCategoryId = int.MaxValue, PrintersIds = new int[0], ProductComboItemsId = new IdAndCount<decimal>[0] };
            // The refusal must be a BadRequestObjectResult, and no product with the tagged title
            // may be stored.
            Assert.IsType<BadRequestObjectResult>(await fixture.Call<ProductController, IActionResult>(c => c.CreateProduct(product)));
            Assert.False(await fixture.Services.Db(db => db.Products.AnyAsync(t => t.Title == "Bad-" + _tag)));
        }

        /// <summary>
        /// The group item follows the product (SynchronizeWithCurrentProduct true) at a price of
        /// 10. A bulk price change of the product to 15 must also set the item to 15.
        /// </summary>
        [Fact]
        public async Task BulkPriceChange_GivesTheNewPriceToTheGroupItemsThatFollowTheProduct()
        {
            var product = await fixture.Services.AddProduct(10m);
            var group = await fixture.Services.Add(new ProductGroup { Title = "G-" + _tag, IsActive = true });
            var item = await fixture.Services.Add(new ProductGroupItem { ProductGroupId = group.Id, ProductId = product.Id, Price = 10m, IsActive = true, SynchronizeWithCurrentProduct = true });

            Assert.IsType<OkObjectResult>(await fixture.Call<ProductController, IActionResult>(c => c.UpdateRangeProduct(new UpdateRangeProductDto { ProductsId = new[] { product.Id }, ChangePrice = true, Price = 15m })));
            Assert.Equal(15m, await fixture.Services.Db(db => db.ProductGroupItems.Where(t => t.Id == item.Id).Select(t => t.Price).SingleAsync()));
        }

        /// <summary>
        /// Payments of 40 and 25 ten days ago and 10 today start from a balance of 0, and the 25 is
        /// then cancelled. For the period from yesterday to tomorrow, the opening balance counts
        /// only the active earlier 40 (-40), the period's credit is 10, and the closing balance is
        /// -40 - 10 = -50.
        /// </summary>
        [Fact]
        public async Task ProviderStatement_OpensWithTheActivePaymentsBefore_AndClosesWithThePaymentsOfThePeriod()
        {
            var provider = await fixture.Services.Add(new Provider { Name = "Farm-" + _tag, Balance = 0m });
            var account = await fixture.Services.Add(new Account { Title = "A-" + _tag, Balance = 500m });
            Task<IActionResult> Pay(decimal amount, DateTime date) => fixture.Call<ProviderController, IActionResult>(c => c.MakePayment(new ProviderPaymentDto { ProviderId = provider.Id, AccountId = account.Id, Amount = amount, Date = date }));
            await Pay(40m, DateTime.Today.AddDays(-10));
            await Pay(25m, DateTime.Today.AddDays(-10));
            await Pay(10m, DateTime.Today);
            // The cancelled payment's account transaction is found by its TransactionModelId,
            // which equals the provider id, and by its amount of 25, which is unique among these
            // three payments.
            var cancelled = await fixture.Services.Db(db => db.AccountTransactions.Where(t => t.TransactionModelId == provider.Id && t.Amount == 25m).Select(t => t.Id).SingleAsync());
            Assert.IsType<OkObjectResult>(await fixture.Call<ProviderController, IActionResult>(c => c.CancelTransaction(cancelled)));

            var statement = await fixture.Call<ProviderController, ProviderDebitCreditData>(c => c.GenerateProviderDebitCredit(provider.Id, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)));
            Assert.Equal((-40m, 10m, -50m), (statement.BalanceBefore, statement.Credit, statement.BalanceAfter));
        }

        /// <summary>
        /// Products A, B and C were last updated 1, 3 and 2 days ago. Ordered by date_asc the order
        /// is B, C, A. A page of size 2 holds B and C, while ItemsCount still counts all 3 rows of
        /// the category.
        /// </summary>
        [Fact]
        public async Task ReadyProducts_ByPage_CountEveryRow_AndKeepTheRequestedOrder()
        {
            var category = await fixture.Services.Add(new ProductCategory { Title = "Ready-" + _tag, InSale = true });
            foreach (var (title, days) in new[] { ("A", -1), ("B", -3), ("C", -2) })
            {
                var product = await fixture.Services.Add(new Product { Title = title + "-" + _tag, ProductCategoryId = category.Id });
                // LastUpdated is set directly so the date order does not depend on when the rows
                // were added.
                await fixture.Services.Add(new ReadyProductWarehouse { ProductId = product.Id, Remainder = 1, IsActive = true, LastUpdated = DateTime.Now.AddDays(days) });
            }

            var page = await fixture.Call<ReadyProductWarehouseController, TelviDor.Domain.Entities.DTO.PaginationObject<TelviDor.Shared.DTO.Warehouse.ReadyProductWarehouseDto>>(c => c.GetReadyProducts(1, 2, category.Id, null, "date_asc"));
            Assert.Equal(3, page.ItemsCount);
            Assert.Equal(new[] { "B-" + _tag, "C-" + _tag }, page.Items.Select(t => t.ProductTitle));
        }

        /// <summary>A call-centre catalogue message as it comes over the websocket.</summary>
        private Task CallCenterMessage(object message) => fixture.Services.GetRequiredService<TelviDor.WebApi.Services.WebSocket.Handlers.IWebsocketCRUDMessageHandler>()
            .CRUD(Newtonsoft.Json.JsonConvert.DeserializeObject<RootFromCallCenterModel>(Newtonsoft.Json.JsonConvert.SerializeObject(message)));

        /// <summary>
        /// A create, an update and a delete for one random articul. Titles reads every ingredient
        /// with that articul, so the lists show one row named I-tag, then the same row renamed
        /// J-tag, then none left.
        /// </summary>
        [Fact]
        public async Task CallCenterIngredientMessages_CreateRenameAndRemoveTheIngredient()
        {
            var articul = Random.Shared.Next(1_000_000, int.MaxValue);
            Task<List<string>> Titles() => fixture.Services.Db(db => db.Ingredients.Where(t => t.ArticulId == articul).Select(t => t.Title).ToListAsync());

            await CallCenterMessage(new { action = "ingredient_create", ingredient = new[] { new { id = articul, title = "I-" + _tag } } });
            Assert.Equal(new[] { "I-" + _tag }, await Titles());
            await CallCenterMessage(new { action = "ingredient_update", ingredient = new[] { new { id = articul, title = "J-" + _tag } } });
            Assert.Equal(new[] { "J-" + _tag }, await Titles());
            await CallCenterMessage(new { action = "ingredient_delete", pk = articul });
            Assert.Empty(await Titles());
        }

        /// <summary>
        /// The recipe is found by its own ArticulId. recipe_update with product set to the second
        /// product's articul moves the recipe to that product, and recipe_delete with the same id
        /// removes the row.
        /// </summary>
        [Fact]
        public async Task CallCenterRecipeMessages_FindTheRecipeByItsCallCenterId_ToMoveItToAnotherProductAndToRemoveIt()
        {
            Task<Product> Product(string title) => fixture.Services.Add(new Product { Title = title + _tag, Price = 10, ArticulId = Random.Shared.Next(1_000_000, int.MaxValue), ProductCategory = new ProductCategory { Title = "C-" + _tag } });
            var (first, second) = (await Product("P-"), await Product("Q-"));
            var recipe = await fixture.Services.Add(new Recipe { ProductId = first.Id, ArticulId = Random.Shared.Next(1_000_000, int.MaxValue), Created = DateTime.Now });

            // recipe_items is sent empty, so the update changes only the product the recipe
            // belongs to.
            await CallCenterMessage(new { action = "recipe_update", recipe = new[] { new { id = recipe.ArticulId, product = second.ArticulId } }, recipe_items = Array.Empty<object>() });
            Assert.Equal(second.Id, await fixture.Services.Db(db => db.Recipes.Where(t => t.Id == recipe.Id).Select(t => t.ProductId).SingleAsync()));
            await CallCenterMessage(new { action = "recipe_delete", pk = recipe.ArticulId });
            Assert.False(await fixture.Services.Db(db => db.Recipes.AnyAsync(t => t.Id == recipe.Id)));
        }

        /// <summary>
        /// int.MaxValue comes first in the pk list and can never be a drawn articul, because
        /// Random.Shared.Next excludes its upper bound. The product listed after it must still be
        /// deleted.
        /// </summary>
        [Fact]
        public async Task CallCenterProductDeletes_SkipAnUnknownId_AndDeleteTheListedProducts()
        {
            var product = await fixture.Services.Add(new Product { Title = "P-" + _tag, Price = 10, ArticulId = Random.Shared.Next(1_000_000, int.MaxValue), ProductCategory = new ProductCategory { Title = "C-" + _tag } });

            await CallCenterMessage(new { action = "bulk_delete", pk = new[] { int.MaxValue, product.ArticulId } });
            // The product row remains with IsDeleted true, so the delete is a flag on the row.
            Assert.True(await fixture.Services.Db(db => db.Products.Where(t => t.Id == product.Id).Select(t => t.IsDeleted).SingleAsync()));
        }

        // A printer new in the cloud's menu is stored even when no product of the menu prints on it.
        [Fact]
        public async Task CloudMenu_StoresANewPrinterThatNoProductUses()
        {
            // The printer's SyncId is fresh, so it is new to the server.
            var printer = Guid.NewGuid();
            // The lambda answers only the menu path, with empty categories, products and
            // favourites and one printer; every other path gets null. await using disposes the
            // stub when the test ends.
            await using var cloud = new Cloud(fixture.Services, (path, _) => path == "/api/v1/category/v2" ? new
            {
                Categories = Array.Empty<object>(), Products = Array.Empty<object>(), FavouriteProducts = Array.Empty<object>(),
                Printers = new[] { new { SyncId = printer, Title = "Bar-" + _tag, PrinterName = "P-" + _tag } }
            } : null);

            Assert.IsType<OkObjectResult>(await fixture.Call<CallCenterItemController, IActionResult>(c => c.UpdateCallCenterCategoriesAndProducts(new CategoryAndProductSync()), 0));
            // SingleOrDefaultAsync returns null if the printer was not stored, which fails the
            // title compare instead of throwing.
            Assert.Equal("Bar-" + _tag, await fixture.Services.Db(db => db.PrinterPlaces.Where(t => t.SyncId == printer).Select(t => t.Title).SingleOrDefaultAsync()));
        }

        // A combo new in the cloud's menu is stored with its parts, and its self price is the parts' self prices times their counts.
        [Fact]
        public async Task CloudMenu_NewCombo_IsStoredWithItsPartsAndTheirSelfPrice()
        {
            // The parts already exist locally with SyncIds, articuls and self prices of 3 and 5.
            Task<Product> Part(string title, decimal selfPrice) => fixture.Services.Add(new Product { Title = title + _tag, Price = 10, SelfPrice = selfPrice, SyncId = Guid.NewGuid(), ArticulId = Random.Shared.Next(1_000_000, int.MaxValue), ProductCategory = new ProductCategory { Title = "C-" + _tag } });
            var (first, second) = (await Part("P-", 3m), await Part("Q-", 5m));
            var (category, combo) = (Guid.NewGuid(), Guid.NewGuid());
            // Builds a menu product with the field names the menu reply uses. The category SyncId
            // is shared by all three products, and ComboItems is filled only for the combo.
            object Product(string title, int id, Guid? syncId, bool isCombo, params object[] comboItems) => new { Id = id, SyncId = syncId, Title = title + _tag, InSale = true, ProductCategorySyncId = category, IsCombo = isCombo, PrintersId = Array.Empty<Guid>(), ComboItems = comboItems };
            await using var cloud = new Cloud(fixture.Services, (path, _) => path == "/api/v1/category/v2" ? new
            {
                Categories = new[] { new { Id = Random.Shared.Next(1_000_000, int.MaxValue), SyncId = category, Title = "M-" + _tag, InSale = true } },
                Products = new[] { Product("P-", first.ArticulId, first.SyncId, false), Product("Q-", second.ArticulId, second.SyncId, false),
                    Product("Combo-", Random.Shared.Next(1_000_000, int.MaxValue), combo, true, new { ComboProductSyncId = first.SyncId, Count = 2 }, new { ComboProductSyncId = second.SyncId, Count = 1 }) },
                Printers = Array.Empty<object>(), FavouriteProducts = Array.Empty<object>()
            } : null);

            Assert.IsType<OkObjectResult>(await fixture.Call<CallCenterItemController, IActionResult>(c => c.UpdateCallCenterCategoriesAndProducts(new CategoryAndProductSync()), 0));
            var stored = await fixture.Services.Db(db => db.Products.Include(t => t.ProductComboItems).AsNoTracking().SingleAsync(t => t.SyncId == combo));
            // The stored parts are sorted by ComboItemId and compared with (first, 2) and (second,
            // 1).
            Assert.Equal(new[] { (first.Id, 2m), (second.Id, 1m) }, stored.ProductComboItems.OrderBy(t => t.ComboItemId).Select(t => (t.ComboItemId, t.Count)));
            // The self price is 2 × 3 + 1 × 5 = 11.
            Assert.Equal(2 * 3m + 5m, stored.SelfPrice);
        }
    }
}
