/*
 * Turns domain entities for workers, orders, shifts, stock documents, debts and account
 * transactions into the V2 contract DTOs, one extension method per entity, each building a fresh
 * DTO with an object initializer. The methods neither call each other nor share state, so they can
 * be used in any order. The only shared step is passing closing timestamps through
 * MapperHelper.SetNullIfMin. Child collections are projected inline with Select and, except worker
 * permissions, materialized with ToList. Many fields are renamed on the way, a few are derived,
 * and several values are sent as numbers or strings rather than their domain types.
 */
using System.Linq;
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.WebApi.Mapper.V2
{
    public static class MapperExtensions
    {
        /// <summary>
        /// Copies worker fields one to one, except SwipeCardCode, which travels as SwipeCode, and
        /// the permission list, which is reduced to names only.
        /// </summary>
        public static WorkerDto MapWorker(this Worker worker)
        {
            // The null-conditional operator means a worker whose Permissions is null gets a null
            // Permissions list, not an empty one. Select is not followed by ToList, so the names
            // are read from worker.Permissions only when the DTO's sequence is enumerated, for
            // example during serialization, not when this method runs.
            return new WorkerDto
            {
                Code = worker.Code,
                Id = worker.Id,
                IsDeleted = worker.IsDeleted,
                Name = worker.Name,
                Percent = worker.Percent,
                PhoneNumber = worker.PhoneNumber,
                WorkerType = worker.WorkerType,
                Permissions = worker.Permissions?.Select(t => t.Name),
                ImageHash = worker.ImageHash,
                SwipeCode = worker.SwipeCardCode
            };
        }

        /// <summary>
        /// Mostly a direct copy, with three derived values: the close and delivery timestamps go
        /// through SetNullIfMin, the paid flag comes from the shift link, and the status is sent as
        /// text.
        /// </summary>
        public static OrderDto MapOrder(this Order order)
        {
            // DeliverOrderPayed is not a stored flag; it is true exactly when the order is
            // attached to a worker shift. For example, WorkerShiftId = 5 gives true and a null
            // WorkerShiftId gives false. CreatedAt is copied without SetNullIfMin, unlike
            // ClosedAt, DeliverStartedAt and DeliverEndedAt. Status uses ToString, so the DTO
            // carries the value's text form, and AppliedVersion takes its value from
            // LastAppliedVersion.
            return new OrderDto
            {
                ClosedAt = MapperHelper.SetNullIfMin(order.Closed),
                CourierId = order.CourierId,
                CreatedAt = order.Created,
                DeliverEndedAt = MapperHelper.SetNullIfMin(order.DeliverEnd),
                DeliverOrderPayed = order.WorkerShiftId.HasValue,
                DeliverPrice = order.DeliverPrice,
                DeliverStartedAt = MapperHelper.SetNullIfMin(order.DeliverStart),
                DiscountAmount = order.DiscountAmount,
                DiscountPercent = order.DiscountPercent,
                Id = order.Id,
                IsCanceled = order.IsCanceled,
                OrderNumber = order.OrderNumber,
                OrderType = order.OrderType,
                SendedToTax = order.SendedToTax,
                ServicePercentage = order.ServicePercentage,
                TableModelId = order.TableModelId,
                Total = order.Total,
                TotalDiscount = order.TotalDiscount,
                WorkerClosedId = order.WorkerCloseId,
                WorkerCreatedId = order.WorkerCreateId,
                WorkerShiftId = order.WorkerShiftId,
                ArticulId = order.ArticulId,
                Change = order.Change,
                ItemTotal = order.ItemTotal,
                DeliveryPriceIncluded = order.DeliveryPriceIncluded,
                ProductGroupId = order.ProductGroupId,
                HasService = order.HasService,
                ServiceItemCost = order.ServiceItemCost,
                WaiterId = order.WaiterId,
                WaiterPercent = order.WaiterPercent,
                WorkerCreatedPercent = order.WorkerCreatedPercent,
                WorkerClosedPercent = order.WorkerClosedPercent,
                IsUnioned = order.IsUnioned,
                UnionedTablesIdList = order.UnionedTablesIdList,
                Status = order.OrderStatus.ToString(),
                OnlineOrderId = order.OnlineOrderId,
                StockVersion = order.StockVersion,
                AppliedVersion = order.LastAppliedVersion,
                LoyaltyDiscount = order.LoyaltyDiscount
            };
        }

        public static OrderItemDto MapOrderItem(this OrderItem orderItem)
        {
            // Copies every listed field unchanged under the same name, apart from Created, which
            // becomes CreatedAt.
            return new OrderItemDto
            {
                Count = orderItem.Count,
                CreatedAt = orderItem.Created,
                Id = orderItem.Id,
                OrderId = orderItem.OrderId,
                Price = orderItem.Price,
                ProductId = orderItem.ProductId,
                Total = orderItem.Total,
                UseInServicePercentage = orderItem.UseInServicePercentage,
                WorkerId = orderItem.WorkerId,
                WorkerPercent = orderItem.WorkerPercent,
                SelfPrice = orderItem.SelfPrice,
                ArticulId = orderItem.ArticulId,
                Labels = orderItem.Labels,
                GuestIdentity = orderItem.GuestIdentity,
                IsTakeAway =  orderItem.IsTakeAway,
                MovedFromOrderAt = orderItem.MovedFromOrderAt,
                IsCombo = orderItem.IsCombo
            };
        }

        public static RemovedOrderItemDto MapRemovedOrderItem(this RemovedOrderItem removedOrderItem)
        {
            // RemovedAt comes from RemovedDate. This DTO carries fewer fields than OrderItemDto:
            // it has no creation time, self price, labels or worker percent.
            return new RemovedOrderItemDto
            {
                Count = removedOrderItem.Count,
                RemovedAt = removedOrderItem.RemovedDate,
                Id = removedOrderItem.Id,
                OrderId = removedOrderItem.OrderId,
                Price = removedOrderItem.Price,
                ProductId = removedOrderItem.ProductId,
                Total = removedOrderItem.Total,
                WorkerId = removedOrderItem.WorkerId,
                IsTakeAway = removedOrderItem.IsTakeAway
            };
        }


        /// <summary>
        /// Maps a till shift; a worker's own shift uses the overload of the same name further down,
        /// and C# picks between them by the compile-time type of the argument.
        /// </summary>
        public static ShiftDto MapShift(this Shift shift)
        {
            // The creator and closer ids are renamed from CreatedShiftWorkerId and
            // ClosedShiftWorkerId. Only the close time goes through SetNullIfMin.
            return new ShiftDto
            {
                ClosedAt = MapperHelper.SetNullIfMin(shift.Closed),
                WorkerClosedId = shift.ClosedShiftWorkerId,
                CreatedAt = shift.Created,
                WorkerCreatedId = shift.CreatedShiftWorkerId,
                Id = shift.Id
            };
        }

        /// <summary>
        /// Requires Warehouse and IncomeItems to be non-null: both are dereferenced directly, so a
        /// null in either throws NullReferenceException.
        /// </summary>
        public static IncomeDto MapIncome(this Income income)
        {
            // Several item fields change meaning by name. Count takes Quantity, TotalCount takes
            // IncomedQuantity, and PackingServerId takes IngredientPackingId. WarehouseId is the
            // warehouse's ArticulId, not its Id. ToList runs the projection now, so the DTO holds
            // a separate list built when this method is called.
            return new IncomeDto
            {
                CreatedAt = income.Created,
                Id = income.Id,
                IncomeStatus = income.IncomeStatus,
                ProviderServerId = income.ProviderId,
                Title = income.Title,
                WorkerServerId = income.WorkerId,
                CanceledAt = income.CanceledAt,
                CanceledWorkerServerId = income.WorkerCanceledId,
                WarehouseId = income.Warehouse.ArticulId,
                IncomeItems = income.IncomeItems.Select(i => new IncomeItemDto
                {
                    Count = i.Quantity,
                    Id = i.Id,
                    IncomeId = i.IncomeId,
                    IngredientServerId = i.IngredientId,
                    Price = i.Price,
                    ArticulId = i.ArticulId,
                    PackingServerId = i.IngredientPackingId,
                    TotalCount = i.IncomedQuantity,
                    IngredientMaxPrice = i.IngredientMaxPrice
                }).ToList()
            };
        }

        public static IngredientWriteoffDto MapIngredientWriteoff(this IngredientWriteoff ingredientWriteoff)
        {
            // Status is cast to int, so the DTO carries the source's numeric value. If the values
            // behind that type are reordered or renumbered, the numbers sent change too. As with
            // incomes, a null Warehouse throws.
            return new IngredientWriteoffDto
            {
                IngredientSelfPrice = ingredientWriteoff.IngredientSelfPrice,
                IngredientId = ingredientWriteoff.IngredientId,
                CanceledAt = ingredientWriteoff.CanceledAt,
                Comment = ingredientWriteoff.Comment,
                Status = (int)ingredientWriteoff.Status,
                WorkerCanceledId = ingredientWriteoff.WorkerCanceledId,
                WorkerId = ingredientWriteoff.WorkerId,
                WriteoffAt = ingredientWriteoff.WriteoffAt,
                WriteoffCount = ingredientWriteoff.WriteoffCount,
                Id = ingredientWriteoff.Id,
                WarehouseId = ingredientWriteoff.Warehouse.ArticulId
            };
        }

        /// <summary>
        /// Maps one history record of an inventory writeoff. InventoryId is taken from
        /// InventoryWriteoffId. Items must be non-null.
        /// </summary>
        public static InventoryHistoryDto MapInventoryHistory(this InventoryWriteoffHistory inventoryWriteoffHistory)
        {
            // The item projection here omits IngredientSelfPrice, which MapInventory does fill.
            // History items therefore leave that property at its default, even though they share
            // the InventoryItemDto type.
            return new InventoryHistoryDto()
            {
                Id = inventoryWriteoffHistory.Id,
                InventoryId = inventoryWriteoffHistory.InventoryWriteoffId,
                Comment = inventoryWriteoffHistory.Comment,
                CreatedAt = inventoryWriteoffHistory.CreatedAt,
                WorkerId = inventoryWriteoffHistory.WorkerId,
                Items = inventoryWriteoffHistory.Items.Select(f => new InventoryItemDto()
                {
                    ActualCount = f.ActualCount,
                    Id = f.Id,
                    IngredientServerId = f.IngredientId,
                    WarehouseCount = f.WarehouseCount,
                    WriteoffCount = f.WriteoffCount,
                    ArticulId = f.ArticulId
                }).ToList()
            };
        }

        /// <summary>
        /// Maps the inventory document itself. InventoryStatus is sent as its int value, and
        /// WarehouseId is read through the Warehouse navigation property, which must be loaded and
        /// non-null.
        /// </summary>
        public static InventoryDto MapInventory(this InventoryWriteoff inventory)
        {
            return new InventoryDto
            {
                Id = inventory.Id,
                CanceledAt = inventory.CanceledAt,
                CanceledWorkerServerId = inventory.CanceledWorkerId,
                Comment = inventory.Comment,
                CreatedAt = inventory.CreatedAt,
                InventoryStatus = (int)inventory.InventoryStatus,
                WorkerServerId = inventory.WorkerId,
                WarehouseId = inventory.Warehouse.ArticulId,
                Items = inventory.Items.Select(f => new InventoryItemDto()
                {
                    ActualCount = f.ActualCount,
                    Id = f.Id,
                    ArticulId = f.ArticulId,
                    IngredientServerId = f.IngredientId,
                    IngredientSelfPrice = f.IngredientSelfPrice,
                    WarehouseCount = f.WarehouseCount,
                    WriteoffCount = f.WriteoffCount
                }).ToList()
            };
        }

        /// <summary>
        /// Overload for a worker's personal cash shift. It shares only the name MapShift with the
        /// till-shift mapper above.
        /// </summary>
        public static WorkerShiftDto MapShift(this WorkerShift shift)
        {
            // Cash fields are renamed: CashAtStartOfShift becomes CashAtTheBeginning and
            // CashAtEndOfShift becomes CashAtTheEnd. ShiftDifferenceType is sent as its int value.
            // Of the timestamps, only Closed goes through SetNullIfMin.
            return new WorkerShiftDto
            {
                ClosedAt = MapperHelper.SetNullIfMin(shift.Closed),
                CreatedAt = shift.Created,
                WorkerId = shift.WorkerId,
                Id = shift.Id,
                CashAtTheBeginning = shift.CashAtStartOfShift,
                CashAtTheEnd = shift.CashAtEndOfShift,
                Difference = shift.Difference,
                TotalCard = shift.TotalCard,
                TotalCash = shift.TotalCash,
                TotalCashless = shift.TotalCashless,
                DifferenceType = (int)shift.ShiftDifferenceType,
                WorkerClosedId = shift.WorkerClosedId,
                IsMigrated = shift.IsMigrated,
                SyncId = shift.SyncId
            };
        }

        public static OrderDebtDto MapOrderDebt(this OrderDebt orderDebt)
        {
            // A field-for-field copy. The only renames are FullyPaid to FullyPayed, Created to
            // CreatedAt and WorkerId to WorkerServerId.
            return new OrderDebtDto
            {
                Amount = orderDebt.Amount,
                Comment = orderDebt.Comment,
                CreatedAt = orderDebt.Created,
                CustomerId = orderDebt.CustomerId,
                FullyPayed = orderDebt.FullyPaid,
                Id = orderDebt.Id,
                OrderId = orderDebt.OrderId,
                WorkerServerId = orderDebt.WorkerId,
                DueDate = orderDebt.DueDate
            };
        }
        
        public static WorkerPersonalOrderDto MapPersonalOrder (this WorkerPersonalOrder order)
        {
            // A null WorkerCreatedId is sent as 0, so receivers cannot tell a missing creator from
            // an id of 0. The items are copied into a new list at mapping time, and
            // WorkerPersonalOrderItems must be non-null.
            return new WorkerPersonalOrderDto
            {
                Id = order.Id,
                Total = order.Total,
                WorkerId = order.WorkerCreatedId ?? 0,
                CreatedAt = order.Created,
                IsCanceled = order.IsCanceled,
                Items = order.WorkerPersonalOrderItems.Select(f => new WorkerPersonalOrderItemDto()
                {
                    Count = f.Count,
                    CreatedAt = f.Created,
                    Id = f.Id,
                    Price = f.Price,
                    ProductId = f.ProductId
                }).ToList()
            };
        }

        public static AccountTransactionDto MapAccountTransaction(this AccountTransaction accountTransaction)
        {
            // State, TransactionModelType and TransactionType are sent as int casts of the source
            // values, while ids, amounts and timestamps are copied unchanged. ToAccountId, the
            // target of a transfer, is carried along with AccountId.
            return new AccountTransactionDto()
            {
                AccountId = accountTransaction.AccountId,
                Amount = accountTransaction.Amount,
                CanceledAt = accountTransaction.CanceledAt,
                CanceledWorkerId = accountTransaction.CanceledWorkerId,
                Comment = accountTransaction.Comment,
                CreatedAt = accountTransaction.CreatedAt,
                Id = accountTransaction.Id,
                PaymentTransactionCategoryItemId = accountTransaction.PaymentTransactionCategoryItemId,
                State = (int) accountTransaction.State,
                ToAccountId = accountTransaction.ToAccountId,
                TransactionDate = accountTransaction.TransactionDate,
                TransactionModelId = accountTransaction.TransactionModelId,
                TransactionModelType = (int) accountTransaction.TransactionModelType,
                TransactionType = (int) accountTransaction.TransactionType,
                UpdatedAt = accountTransaction.UpdatedAt,
                WorkerId = accountTransaction.WorkerId,
                WorkerUpdatedId = accountTransaction.WorkerUpdatedId,
                SyncId = accountTransaction.SyncId
            };
        }

        public static AccountTransactionHistoryDto MapAccountTransactionHistory(this AccountTransactionHistory accountTransactionHistory)
        {
            // The history DTO mirrors the transaction, with the ServerId suffix on the category,
            // worker and updating-worker ids. It also has no ToAccountId or transaction-model
            // fields, so those values are not recorded per history entry.
            return new AccountTransactionHistoryDto()
            {
                AccountId = accountTransactionHistory.AccountId,
                AccountTransactionId = accountTransactionHistory.AccountTransactionId,
                Amount = accountTransactionHistory.Amount,
                Comment = accountTransactionHistory.Comment,
                CreatedAt = accountTransactionHistory.CreatedAt,
                Id = accountTransactionHistory.Id,
                PaymentTransactionCategoryItemServerId = accountTransactionHistory.PaymentTransactionCategoryItemId,
                State = (int) accountTransactionHistory.State,
                TransactionDate = accountTransactionHistory.TransactionDate,
                TransactionType = (int) accountTransactionHistory.TransactionType,
                UpdatedAt = accountTransactionHistory.UpdatedAt,
                WorkerServerId = accountTransactionHistory.WorkerId,
                WorkerUpdatedServerId = accountTransactionHistory.WorkerUpdatedId,
                SyncId = accountTransactionHistory.SyncId
            };
        }
    }
}
