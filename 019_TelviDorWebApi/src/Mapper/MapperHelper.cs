/*
 * Converts between the domain entities and two other shapes: the sync contract models sent for
 * synchronization, and the shared DTOs used by inventory write-offs and providers. Each overload
 * is an extension method that builds a new object from one source and leaves the source unchanged.
 * Most members copy fields one to one. The real work is in a few spots: renamed totals, enums cast
 * to int, nullable ids collapsed to 0, and dates equal to DateTime.MinValue sent as null through
 * SetNullIfMin. The write-off map calls the item map for each child, and
 * FromCallCenterOrderItemDto builds a new order item with fixed defaults.
 */
using System;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.DTO;
using TelviDor.Domain.Enumerations;
using System.Linq;

namespace TelviDor.WebApi.Mapper
{
    public static class MapperHelper
    {
        /// <summary>
        /// Copies the five notification settings as they are, with no defaults or checks applied.
        /// </summary>
        public static TelegramSettingSync Map(this TelegramSetting telegramSetting)
        {
            return new TelegramSettingSync
            {
                SendCanceledCheques = telegramSetting.SendCanceledCheques,
                SendCheques = telegramSetting.SendCheques,
                SendChequesWhenShiftClosed = telegramSetting.SendChequesWhenShiftClosed,
                TelegramIds = telegramSetting.TelegramIds,
                SendOrderItems = telegramSetting.SendOrderItems
            };
        }

        /// <summary>
        /// Order totals use the entity's current names: the sync Total is the items total and
        /// PayedTotal the order total.
        /// </summary>
        public static OrderSync Map(this Order order)
        {
            // Closed, DeliverStart and DeliverEnd pass through SetNullIfMin, so an unset
            // DateTime.MinValue becomes null while Created is sent unchanged. OrderType is sent as
            // its numeric enum value.
            return new OrderSync
            {
                Id = order.Id,
                Total = order.ItemTotal,
                TotalDiscount = order.TotalDiscount,
                PayedTotal = order.Total,
                Cashback = order.Cashback,
                Change = order.Change,
                ServicePercentage = order.ServicePercentage,
                WorkerCreateId = order.WorkerCreateId,
                WorkerCloseId = order.WorkerCloseId,
                Created = order.Created,
                Closed = order.Closed.SetNullIfMin(),
                CourierId = order.CourierId,
                DeliverStart = order.DeliverStart.SetNullIfMin(),
                DeliverEnd = order.DeliverEnd.SetNullIfMin(),
                CustomerId = order.CustomerId,
                TableModelId = order.TableModelId,
                CustomerAddressId = order.CustomerAddressId,
                ShiftId = order.ShiftId,
                WorkerShiftId = order.WorkerShiftId,
                DiscountPercent = order.DiscountPercent,
                DiscountAmount = order.DiscountAmount,
                Comment = order.Comment,
                OrderNumber = order.OrderNumber,
                GuestCount = order.GuestCount,
                SendedToTax = order.SendedToTax,
                IsCanceled = order.IsCanceled,
                DeliverPrice = order.DeliverPrice,
                OrderType = (int)order.OrderType
            };
        }

        /// <summary>
        /// Count is converted to double for the contract. Created is sent without the min-date
        /// check that Order uses.
        /// </summary>
        public static OrderItemSync Map(this OrderItem orderItem)
        {
            return new OrderItemSync
            {
                Id = orderItem.Id,
                OrderId = orderItem.OrderId,
                ProductId = orderItem.ProductId,
                Price = orderItem.Price,
                Count = (double)orderItem.Count,
                Total = orderItem.Total,
                WorkerId = orderItem.WorkerId,
                Created = orderItem.Created,
                WorkerPercent = orderItem.WorkerPercent,
                UseInServicePercentage = orderItem.UseInServicePercentage
            };
        }

        /// <summary>
        /// Same shape as the order item map, but with RemovedDate in place of Created and with no
        /// worker percent or service flag.
        /// </summary>
        public static RemovedOrderItemSync Map(this RemovedOrderItem removedOrderItem)
        {
            return new RemovedOrderItemSync
            {
                Id = removedOrderItem.Id,
                OrderId = removedOrderItem.OrderId,
                ProductId = removedOrderItem.ProductId,
                Price = removedOrderItem.Price,
                Count = (double)removedOrderItem.Count,
                Total = removedOrderItem.Total,
                WorkerId = removedOrderItem.WorkerId,
                RemovedDate = removedOrderItem.RemovedDate
            };
        }

        /// <summary>
        /// The entity's FullyPaid flag is written to the contract property spelled FullyPayed.
        /// </summary>
        public static OrderDebtSync Map(this OrderDebt orderDebt)
        {
            return new OrderDebtSync
            {
                Id = orderDebt.Id,
                Created = orderDebt.Created,
                Comment = orderDebt.Comment,
                Amount = orderDebt.Amount,
                OrderId = orderDebt.OrderId,
                CustomerId = orderDebt.CustomerId,
                WorkerId = orderDebt.WorkerId,
                FullyPayed = orderDebt.FullyPaid
            };
        }

        /// <summary>
        /// A Closed equal to DateTime.MinValue is sent as null. For example, a shift whose Closed
        /// was never assigned goes out with Closed = null.
        /// </summary>
        public static ShiftSync Map(this Shift shift)
        {
            return new ShiftSync
            {
                Id = shift.Id,
                CreatedShiftWorkerId = shift.CreatedShiftWorkerId,
                ClosedShiftWorkerId = shift.ClosedShiftWorkerId,
                Created = shift.Created,
                Closed = shift.Closed.SetNullIfMin()
            };
        }

        /// <summary>
        /// Same null-on-min rule for Closed as the shift map. The parameter is named shift but
        /// holds a WorkerShift.
        /// </summary>
        public static WorkerShiftSync Map(this WorkerShift shift)
        {
            return new WorkerShiftSync
            {
                Id = shift.Id,
                WorkerId = shift.WorkerId,
                Created = shift.Created,
                Closed = shift.Closed.SetNullIfMin()
            };
        }

        public static WorkerSync Map(this Worker worker)
        {
            // WorkerType goes out as its int value and every permission flag is copied by name. A
            // new permission added to Worker is not synced until it is added here.
            return new WorkerSync
            {
                Id = worker.Id,
                Name = worker.Name,
                Code = worker.Code,
                Percent = worker.Percent,
                PhoneNumber = worker.PhoneNumber,
                IsDeleted = worker.IsDeleted,
                WorkerType = (int)worker.WorkerType,
                CanCloseShift = worker.CanCloseShift,
                CanOpenShift = worker.CanOpenShift,
                CanRemoveOrderItem = worker.CanRemoveOrderItem,
                CanUpdateClosedIncome = worker.CanUpdateClosedIncome,
                CanPrintOrder = worker.CanPrintOrder,
                CanCancelOrder = worker.CanCancelOrder,
                CanCompleteOrder = worker.CanCompleteOrder,
                CanSwapTable = worker.CanSwapTable,
                CanEditOrderOpenedNotMyself = worker.CanEditOrderOpenedNotMyself,
                CanChangeServicePercentage = worker.CanChangeServicePercentage,
                CanSeeReport = worker.CanSeeReport,
                CanSetTax = worker.CanSetTax,
                CanCreateOrderWithDebt = worker.CanCreateOrderWithDebt,
                CanModifyOrderBeignOrderLocked = worker.CanModifyOrderBeignOrderLocked,
                CanSeeSetting = worker.CanSeeSetting,
                HaveAccessToWorkers = worker.HaveAccessToWorkers,
                HaveAccessToOrderTypePercent = worker.HaveAccessToOrderTypePercent
            };
        }

        public static ProductSync Map(this TelviDor.Domain.Entities.Product product)
        {
            return new ProductSync
            {
                Id = product.Id,
                Title = product.Title,
                Price = product.Price,
                InSale = product.InSale,
                ProductCategoryId = product.ProductCategoryId,
                IsDeleted = product.IsDeleted,
                UseInServicePercentage = product.UseInServicePercentage,
                IsCombo = product.IsCombo
            };
        }

        public static CategorySync Map(this TelviDor.Domain.Entities.ProductCategory category)
        {
            // The entity's ParentCategoryId is sent in the contract's ProductCategoryId, so on the
            // sync side that field holds the parent category, not the category itself.
            return new CategorySync
            {
                Id = category.Id,
                Title = category.Title,
                ProductCategoryId = category.ParentCategoryId,
                IsDeleted = category.IsDeleted,
                InSale = category.InSale
            };
        }

        public static IngredientSync Map(this TelviDor.Domain.Entities.Ingredient ingredient)
        {
            // MinRemainderLimit becomes Limit, and a null UnitTypeId is sent as 0. For example, an
            // ingredient with no unit type gets UnitType = 0.
            return new IngredientSync
            {
                Id = ingredient.Id,
                Limit = ingredient.MinRemainderLimit,
                Title = ingredient.Title,
                UnitType = ingredient.UnitTypeId ?? 0,
                IngredientType = (int)ingredient.IngredientType
            };
        }

        public static RecipeSync Map(this TelviDor.Domain.Entities.Recipe recipe)
        {
            // A recipe with no ProductId is sent with ProductId = 0.
            return new RecipeSync
            {
                Id = recipe.Id,
                Created = recipe.Created,
                ProductId = recipe.ProductId ?? 0
            };
        }

        /// <summary>
        /// The consumed amount is the net quantity and the total the gross one; their difference
        /// is the loss, sent as an amount.
        /// </summary>
        public static RecipeItemSync Map(this TelviDor.Domain.Entities.RecipeItem recipeItem)
        {
            // Worked example: Gross 1.2 and Net 1.0 give ConsumeCount 1.0, TotalCount 1.2 and
            // LossCount 0.2. The subtraction is done in the source type before the single
            // conversion to double.
            return new RecipeItemSync
            {
                Id = recipeItem.Id,
                ConsumeCount = (double)recipeItem.Net,
                LossCount = (double)(recipeItem.Gross - recipeItem.Net),
                LossUnitType = (int)LossUnitType.Amount,
                TotalCount = (double)recipeItem.Gross,
                RecipeId = recipeItem.RecipeId,
                IngredientId = recipeItem.IngredientId
            };
        }

        /// <summary>
        /// Returns null only for exactly DateTime.MinValue and returns every other value unchanged.
        /// The order, shift and worker shift maps use it for optional end dates.
        /// </summary>
        public static DateTime? SetNullIfMin(this DateTime dateTime) => dateTime == DateTime.MinValue ? null : dateTime;

        public static ReadyProductWarehouseSync Map(this ReadyProductWarehouse warehouse) => new ReadyProductWarehouseSync
        {
            Id = warehouse.Id,
            ProductId = warehouse.ProductId,
            Remainder = warehouse.Remainder,
            LastUpdated = warehouse.LastUpdated
        };

        /// <summary>
        /// Runs in the opposite direction, from DTO to entity. Each item goes through the item
        /// overload below. Select throws ArgumentNullException if Items is null.
        /// </summary>
        public static InventoryWriteoff Map(this InventoryWriteoffDto inventoryWriteoffDto)
        {
            return new InventoryWriteoff
            {
                Id = inventoryWriteoffDto.Id,
                Comment = inventoryWriteoffDto.Comment,
                CreatedAt = inventoryWriteoffDto.CreatedAt,
                WorkerId = inventoryWriteoffDto.WorkerId,
                Items = inventoryWriteoffDto.Items.Select(x => x.Map()).ToList()
            };
        }
        
        public static InventoryWriteoffItem Map(this InventoryWriteoffItemDto inventoryWriteoffItemDto)
        {
            // Copies the three counts as given, with no check between actual, write-off and
            // warehouse counts.
            return new InventoryWriteoffItem
            {
                ActualCount = inventoryWriteoffItemDto.ActualCount,
                Id = inventoryWriteoffItemDto.Id,
                IngredientId = inventoryWriteoffItemDto.IngredientId,
                InventoryWriteoffId = inventoryWriteoffItemDto.InventoryWriteoffId,
                WriteoffCount = inventoryWriteoffItemDto.WriteoffCount,
                WarehouseCount = inventoryWriteoffItemDto.WarehouseCount,
            };
        }

        public static TelviDor.Domain.Entities.Provider Map(this ProviderDto providerDto)
        {
            // ProviderName on the DTO maps to Name on the entity. MapDto below reverses this, so a
            // round trip keeps these five fields.
            return new TelviDor.Domain.Entities.Provider
            {
                Balance = providerDto.Balance,
                Id = providerDto.Id,
                Name = providerDto.ProviderName,
                OrganizationName = providerDto.OrganizationName,
                PhoneNumber = providerDto.PhoneNumber,
            };
        }
        
        public static ProviderDto MapDto(this TelviDor.Domain.Entities.Provider providerDto)
        {
            // Inverse of the Map above. The parameter named providerDto is the entity.
            return new ProviderDto
            {
                Balance = providerDto.Balance,
                Id = providerDto.Id,
                ProviderName = providerDto.Name,
                OrganizationName = providerDto.OrganizationName,
                PhoneNumber = providerDto.PhoneNumber,
            };
        }

        /// <summary>
        /// The caller supplies productId separately, so the call-center item's own product
        /// reference is not used. Created is set to local time at the moment of mapping,
        /// GuestIdentity and GroupNumber are fixed at 1, and Labels starts empty rather than null.
        /// Id and OrderId stay at their defaults for the caller to fill.
        /// </summary>
        public static OrderItem FromCallCenterOrderItemDto(this CallCenterOrderItem callCenterOrderItem, int productId) =>
            new OrderItem
            {
                ProductId = productId,
                Count = callCenterOrderItem.Count,
                Price = callCenterOrderItem.Price,
                Total = callCenterOrderItem.Total,
                WorkerPercent = callCenterOrderItem.WorkerPercent,
                UseInServicePercentage = callCenterOrderItem.UseInServicePercentage,
                Created = DateTime.Now,
                GuestIdentity = 1,
                GroupNumber = 1,
                Comment = callCenterOrderItem.Comment,
                Labels = Array.Empty<string>()
            };
        
    }
}
