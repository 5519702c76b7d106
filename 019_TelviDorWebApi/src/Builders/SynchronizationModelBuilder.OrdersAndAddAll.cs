/*
 * Registers one asynchronous producer per synchronized entity type in _preparedList, each keyed by
 * a SynchronizationBuilderKey of entity type, "POST" and an Object or Array model kind.
 * Registering runs no query: the database work happens only when a stored producer is invoked
 * later, and then it reads the rows flagged NeedSync from _dbContext and maps them to V2 DTOs.
 * Most mappings replace local foreign keys with the related entity's ArticulId or SyncId. Several
 * registrations are skipped when IsOnline or IsOnlineV2 is true, so the set of keys present
 * depends on the mode. AddAll calls every registration method in one fixed sequence.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Mapper.V2;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        /// <summary>
        /// Orders are sent in batches of at most BATCH_SIZE, so repeated runs are needed until no
        /// order with NeedSync remains.
        /// </summary>
        public void AddOrders()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Order), "POST", SynchronizationModelType.Object), async () =>
            {


                // Items with their combo items, payments with their methods, debts with their paid
                // debts, and removed items are loaded eagerly in one query, because MapOrders
                // receives already materialized entities. Ordering by Closed before Take makes
                // each batch hold the earliest closed orders.
                var orders = await _dbContext.Orders
                    .Include(t => t.OrderItems)
                    .ThenInclude(x => x.OrderComboItems)

                    .Include(t => t.OrderPayments)                  
                    .ThenInclude(x=>x.PaymentMethod)


                    .Include(t => t.OrderDebt)
                    .ThenInclude(t => t.PayedOrderDebts)
                    .Where(x => x.NeedSync)
                    .Include(x => x.RemovedOrderItems)
                    .Include(t => t.OrderDebt)
                    .OrderBy(t => t.Closed)
                    .Take(BATCH_SIZE)
                    .ToListAsync();

                // The in-memory sort moves main orders of a union (Id equals UnionedMainOrderId)
                // to the end; LINQ OrderBy is stable, so the rest keep their Closed order.
                // Example: order 7 with UnionedMainOrderId 7 and order 8 with UnionedMainOrderId 7
                // get keys 1 and 0, so 8 is mapped before 7.
                var mapped = await _synchronizationBuilderV2.MapOrders(orders.OrderBy(o => o.UnionedMainOrderId.HasValue && o.Id == o.UnionedMainOrderId.Value ? 1 : 0));

                return mapped;
            }
                );
        }

        public void AddSemiProductCreation()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(SemiProductCreationContainer), "POST", SynchronizationModelType.Object), async () =>
            {

                await Task.CompletedTask;

                return null;

            }
                );
        }

        /// <summary>
        /// Nothing is registered in the V2 online mode, so no self-price key exists there.
        /// </summary>
        public void AddIngredientSelfPrice()
        {
            if (IsOnlineV2())
            {
                return;
            }
            _preparedList.Add(new SynchronizationBuilderKey(typeof(IngredientSelfPrice), "POST", SynchronizationModelType.Object), async () =>
            {
                // IgnoreQueryFilters makes the query return NeedSync rows that the context's
                // global query filters would otherwise hide.
                var entities = await _dbContext.IngredientSelfPrices
                .IgnoreQueryFilters()
                    .Include(t => t.Ingredient)
                    .Include(t => t.Warehouse)
                .Where(x => x.NeedSync)
                .ToListAsync();

                // The mode is read once before projecting, so every DTO in the batch uses the same
                // IngredientId rule.
                var isOnline = IsOnline();

                // Online, IngredientId carries the ingredient's ArticulId; otherwise it keeps the
                // local IngredientId. WarehouseId is always the warehouse's ArticulId, and ModelId
                // still holds the local id at this point.
                var mapped = entities.Select(x => new IngredientSelfPriceDto()
                {
                    Id = x.Id,
                    Date = x.Date,
                    IngredientId = isOnline ? x.Ingredient.ArticulId : x.IngredientId,
                    ModelId = x.ModelId,
                    ModelType = (int)x.ModelType,
                    Price = x.Price,
                    WarehouseId = x.Warehouse.ArticulId
                }).ToList();

                // For Movement and SemiProductCreation rows, the local ModelId is replaced by the
                // ArticulId of the referenced movement or container, one database lookup per row;
                // other model types keep the local id.
                foreach (var item in mapped)
                {
                    if (item.ModelType == (int)Domain.Enumerations.IngredientSelfPriceModelType.Movement)
                    {
                        var movment = await _dbContext.Movements.FirstOrDefaultAsync(x => x.Id == item.ModelId);
                        item.ModelId = movment.ArticulId;

                    }
                    if (item.ModelType == (int)Domain.Enumerations.IngredientSelfPriceModelType.SemiProductCreation)
                    {
                        var semi = await _dbContext.SemiProductCreationContainers.FirstOrDefaultAsync(x => x.Id == item.ModelId);
                        item.ModelId = semi.ArticulId;

                    }


                }

                return mapped;
            }
                );



        }

        /// <summary>
        /// Mapping is delegated to the MapShift extension, applied lazily when the returned
        /// sequence is enumerated.
        /// </summary>
        public void AddWorkerShifts()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(WorkerShift), "POST", SynchronizationModelType.Object), async () =>
            {
                var shifts = await _dbContext.WorkerShifts.Where(x => x.NeedSync).ToListAsync();
                return shifts.Select(x => x.MapShift());
            }
                );
        }

        public void AddHalls()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Hall), "POST", SynchronizationModelType.Object), async () =>
            {
                //halls
                var halls = await _dbContext.Halls.Where(x => x.NeedSync).ToListAsync();
                // The Select is deferred, but halls is already a materialized list, so enumerating
                // the result later runs no further query.
                var mappedHalls = halls.Select(x => new HallDto()
                {
                    Id = x.Id,
                    IsDeleted = x.IsDeleted,
                    Percent = x.Percent,
                    Title = x.Title,
                    SyncId = x.SyncId,
                    IsActive = x.IsActive,
                    Priority = x.Priority
                });
                return mappedHalls;

            });
        }

        public void AddTables()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(TableModel), "POST", SynchronizationModelType.Object), async () =>
            {
                // Hall is included because each TableDto carries the hall's SyncId alongside the
                // local HallId.
                var tables = await _dbContext.Tables.Include(t => t.Hall).Where(x => x.NeedSync).ToListAsync();
                var mappedTables = tables.Select(x => new TableDto()
                {
                    HallId = x.HallId,
                    Id = x.Id,
                    IsDeleted = x.IsDeleted,
                    Title = x.Title,
                    SyncId = x.SyncId,
                    IsActive = x.IsActive,
                    HallSyncId = x.Hall.SyncId,
                    Priority = x.Priority
                });

                return mappedTables;

            });
        }

        public void AddWorkerPersonalOrder()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(WorkerPersonalOrder), "POST", SynchronizationModelType.Object), async () =>
            {

                await Task.CompletedTask;
                return null;
            });
        }

        public void AddAccount()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Account), "POST", SynchronizationModelType.Object), async () =>
            {
                // Unlike most mappings here, ArticulId is sent as a field of its own instead of
                // replacing a foreign key; Type is sent as the enum's integer value.
                var q = await _dbContext.Accounts.Where(f => f.NeedSync).ToListAsync();
                var mapped = q.Select(f => new AccountDto()
                {
                    Balance = f.Balance,
                    Id = f.Id,
                    IsDeleted = f.IsDeleted,
                    IsMain = f.IsMain,
                    Title = f.Title,
                    Type = (int)f.Type,
                    ArticulId = f.ArticulId
                });

                return mapped;
            }
            );
        }

        public void AddAccountTransaction()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(AccountTransaction), "POST", SynchronizationModelType.Array), async () =>
            {
                await Task.CompletedTask;
                return null;
            }
            );

        }

        public void AddAccountTransactionHistory()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(AccountTransactionHistory), "POST", SynchronizationModelType.Object), async () =>
            {
                // Each history row's AccountId is sent as the owning account's ArticulId, not the
                // local account id.
                var accTransferisHistory = await _dbContext.AccountTransactionHistories.Where(t => t.NeedSync).ToListAsync();
                return accTransferisHistory.Select(t => new AccountTransactionHistoryDto()
                {
                    Id = t.Id,
                    Amount = t.Amount,
                    TransactionDate = t.TransactionDate,
                    Comment = t.Comment,
                    AccountId = t.Account.ArticulId,
                });

            }
            );

        }

        public void AddPreOrder()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(PreOrder), "POST", SynchronizationModelType.Object), async () =>
            {
                await Task.CompletedTask;
                return null;
            }
                );
        }

        private void AddPaymentMethods()
        {
            // Payment methods are registered only when IsOnline is false, a stricter gate than the
            // IsOnlineV2 checks used by the warehouse registrations.
            if (IsOnline())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(PaymentMethod), "POST", SynchronizationModelType.Object), async () =>
            {

                // Account is included so AccountId can be sent as the account's ArticulId.
                var paymentMethods = await _dbContext.PaymentMethods.Include(t => t.Account).Where(t => t.NeedSync).ToListAsync();

                var mapped = paymentMethods.Select(t => new PaymentMethodDto()
                {
                    AccountId = t.Account.ArticulId,
                    GuidId = t.GuidId,
                    Id = t.Id,
                    IsDeleted = t.IsDeleted,
                    Title = t.Title,
                    Type = (int)t.Type,
                    IsAvailableOnPos = t.IsAvailableOnPos,
                    IsFiscal = t.IsFiscal,
                    IsFiscalizedExternally = t.IsFiscalizedExternally
                });

                return mapped;
            });
        }

        private void AddOrderOutcomes()
        {
            if (IsOnlineV2())
                return;

            _preparedList.Add(new SynchronizationBuilderKey(typeof(OrderOutCome), "POST", SynchronizationModelType.Array), async () =>
            {



                return null;

            });



        }

        public void AddIngredientPackaging()
        {
            // Packagings are registered only when IsOnline is false.
            if (IsOnline())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(IngredientPacking), "POST", SynchronizationModelType.Object), async () =>
            {

                var ingredientPackings = await _dbContext.IngredientPackings.Include(t => t.Ingredient).Where(t => t.NeedSync).ToListAsync();

                // The packaging's own ArticulId goes out as ServerId, and IngredientId is the
                // ingredient's ArticulId.
                var mapped = ingredientPackings.Select(t => new IngredientPackingDto()
                {
                    Brutto = t.Brutto,
                    Coefficient = t.Coefficient,
                    Id = t.Id,
                    IngredientId = t.Ingredient.ArticulId,
                    IsDeleted = t.IsDeleted,
                    Netto = t.Netto,
                    Tare = t.Tare,
                    Title = t.Title,
                    ServerId = t.ArticulId,
                    BarCode = t.BarCode

                });

                return mapped;
            });
        }

        /// <summary>
        /// Incomes, write-offs, inventories and order debts reuse their by-id builders, each called
        /// with an empty id array; the lambda delays that call until the producer runs.
        /// </summary>
        public void AddIncomes()
        {
            if (IsOnlineV2())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Income), "POST", SynchronizationModelType.Object),
                () => GetIncomeDtoByIds(Array.Empty<int>()));
        }

        public void AddIngredientWriteoff()
        {
            if (IsOnlineV2())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(IngredientWriteoff), "POST", SynchronizationModelType.Object),
                () => GetIngredientWriteoffDtoByIds(Array.Empty<int>()));
        }

        public void AddInventories()
        {
            if (IsOnlineV2())
                return;
            _preparedList.Add(new SynchronizationBuilderKey(typeof(InventoryWriteoff), "POST", SynchronizationModelType.Object),
                () => GetInventoryDtoByIds(Array.Empty<int>()));
        }

        public void AddIngredientWarehouses()
        {
            if (IsOnlineV2())
                return;
            // The projection is translated to SQL, so navigation properties are read in the
            // database without Include; at most BATCH_SIZE rows are returned per call, with no
            // ordering applied.
            _preparedList.Add(new SynchronizationBuilderKey(typeof(IngredientWarehouse), "POST", SynchronizationModelType.Array), async () =>
            {
                // Ingredient and warehouse go out as their ArticulIds; a remainder without a
                // warehouse is sent with 0.
                return await _dbContext.IngredientWarehouses
                    .Where(x => x.NeedSync)
                    .Take(BATCH_SIZE)
                    .Select(x => new IngredientWarehouseDto
                    {
                        Count = x.Count,
                        CreatedAt = x.Created,
                        Id = x.Id,
                        IngredientId = x.Ingredient.ArticulId,
                        LastUpdatedAt = x.LastUpdated,
                        WarehouseId = x.WarehouseId != null ? x.Warehouse.ArticulId : 0
                    })
                    .ToListAsync();
            });
        }

        public void AddOrderDebts()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(OrderDebt), "POST", SynchronizationModelType.Object),
                () => GetOrderDebtDtosById(Array.Empty<int>()));
        }

        /// <summary>
        /// Registrations with an IsOnline or IsOnlineV2 guard add nothing in those modes, so after
        /// AddAll the available keys differ between offline and online setups.
        /// </summary>
        public void AddAll()
        {
            //Settings
            AddSettings();
            AddHallSetting();

            //OptionWares
            AddWarehouses();

            //Menu
            AddCategories();
            AddProducts();
            AddProductSelfPrice();
            AddProductGroups();
            AddProductGroupsCategoryItems();
            AddProductGroupsItems();

            AddAccount();
            AddPaymentMethods();
            AddCancelReasons();

            //Special Orders
            AddFavouriteProduct();
            AddTariffs();
            AddTariffModifications();
            AddService();

            //Workers
            AddWorkers();
            AddWorkerShifts();

            //Hall
            AddHalls();
            AddTables();
            AddHallLayouts();
            AddTerminals();



            //Orders
            AddOrders();
            AddPreOrder();

            //WhOrders
            AddUnitTypes();
            AddIngredientCategories();
            AddIngredients();
            AddIngredientPackaging();
            AddProviders();
            AddIncomes();
            AddIngredientWriteoff();

            //inventory 
            AddInventories();

            //WhRemainders
            AddIngredientWarehouses();

            //Recipes
            AddRecipes();

            //AddtransactionCategory
            AddPaymentTransactionCategory();
            AddPaymentTransactionCategoryItem();

            //orderDebt 
            AddOrderDebts();


            //payedOrderDebt
            AddPayedOrderDebts();

            //AddreturnOrders
            AddReturnOrders();
            AddRemovedEntities();

            //TransferMoney
            AddAccountTransaction();
            AddAccountTransactionHistory();



            //MenqKalkulyacia
            AddIngredientSelfPrice();
            AddSemiProductCreation();
            AddWorkerPersonalOrder();
            AddOrderOutcomes();






        }

        private void AddCancelReasons()
        {
            if (IsOnline())
                return;

            _preparedList.Add(new SynchronizationBuilderKey(typeof(CancelReason), "POST", SynchronizationModelType.Array), async () =>
            {

                return null;
            }
                );

        }

    }
}
