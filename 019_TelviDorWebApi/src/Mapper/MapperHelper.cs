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
    /// <summary>
    /// Static extension methods that convert between sync and transfer models and domain records;
    /// each call builds a new object and never mutates its source.
    /// </summary>
    public static class MapperHelper
    {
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
        /// Maps the DateTime.MinValue default to null, so an unset date becomes "no value" instead
        /// of year 1; every other value passes through unchanged.
        /// </summary>
        public static DateTime? SetNullIfMin(this DateTime dateTime) => dateTime == DateTime.MinValue ? null : dateTime;

        /// <summary>
        /// Items are mapped one by one and materialized into a List, so a null Items collection
        /// throws here instead of producing an empty write-off.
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

        /// <summary>
        /// The transfer model's ProviderName maps to the domain Name; MapDto below reverses this,
        /// so renaming either side needs both methods changed.
        /// </summary>
        public static TelviDor.Domain.Entities.Provider Map(this ProviderDto providerDto)
        {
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
        /// The product id is passed in separately because the call-center item is not trusted to
        /// carry the local id. Creation time is server local time, and every item is placed in
        /// guest 1 and group 1 with no labels.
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
