/*
 * Registers, per kind of local entity, a deferred async factory that loads the rows flagged
 * NeedSync and maps them to outgoing DTOs. Each factory is keyed by entity type, the verb "POST"
 * and an Array or Object model type. All registrations go into the shared _preparedList
 * dictionary, which Build hands to the caller; no database work happens until the caller invokes a
 * factory. IsOnline and IsOnlineV2 skip some registrations depending on SynchronizationType.
 * Related records are referenced by ArticulId or SyncId, and some rows whose parent still has
 * ArticulId 0 are held back. The remaining helpers read files under the web root and combine a
 * shift summary with a report into one overall-data DTO.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Extenstions;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using EnumExtenstions = TelviDor.Shared.Extenstions.EnumExtenstions;
using IDto = TelviDor.Synchronization.Api.Contracts.Models.V2.IDto;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        /// <summary>
        /// Layouts are sent with their setting and elements; the hall and each element's table
        /// are referred to by SyncId. Nothing here changes their NeedSync flag.
        /// </summary>
        private void AddHallLayouts()
        {
            // Dictionary.Add throws when an equal key is already present, so a second call of this
            // method on the same builder fails if SynchronizationBuilderKey compares by value.
            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(HallLayout),
                "POST",
                SynchronizationModelType.Array), async () =>
            {
                // The hall, the setting and the elements with their tables are loaded eagerly
                // because their SyncIds are read for every layout.
                var items = await _dbContext.HallLayouts
                    .Include(t => t.Hall)
                    .Include(t => t.HallLayoutSetting)
                    .Include(t => t.HallLayoutElements).ThenInclude(t => t.Table)
                    .Where(t => t.NeedSync)
                    .ToListAsync();

                // Layouts are mapped into a concrete list, so the whole result exists when the
                // task completes, unlike the Select-based factories below whose mapping runs only
                // when the caller enumerates.
                var result = new List<HallLayoutDto>();
                foreach (var item in items)
                {
                    // Hall is dereferenced without a check, so each flagged layout needs its hall
                    // loaded. A missing setting becomes a null HallLayoutSetting, and an element
                    // without a table sends a null TableSyncId.
                    var dto = new HallLayoutDto
                    {
                        Id = item.Id,
                        CreatedAt = item.CreatedAt,
                        LastUpdatedAt = item.LastUpdatedAt,
                        SyncId = item.SyncId,
                        HallSyncId = item.Hall.SyncId,
                        IsActive = item.IsActive,
                        IsDeleted = item.IsDeleted,
                        ExcludeTerminalsId = item.ExcludeTerminalsId,
                        HallLayoutSetting = item.HallLayoutSetting == null ? null : new HallLayoutSettingDto
                        {
                            SyncId = item.HallLayoutSetting.SyncId,
                            Height = item.HallLayoutSetting.Height,
                            Width = item.HallLayoutSetting.Width
                        },
                        Elements = item.HallLayoutElements.Select(e => new HallLayoutElementDto
                        {
                            SyncId = e.SyncId,
                            TableSyncId = e.Table?.SyncId,
                            Type = (int)e.Type,
                            Content = e.Content,
                            X = e.X,
                            Y = e.Y,
                            Width = e.Width,
                            Height = e.Height,
                            Rotation = e.Rotation,
                            ZIndex = e.ZIndex,
                            BackgroundColor = e.BackgroundColor,
                            ForegroundColor = e.ForegroundColor,
                            BorderColor = e.BorderColor,
                            CornerRadius = e.CornerRadius,
                            CornerThickness = e.CornerThickness,
                            FontSize = e.FontSize
                        }).ToList()
                    };
                    result.Add(dto);
                }

                return result;
            });
        }

        /// <summary>
        /// Not registered when SynchronizationType is DoubleFlow; in every other mode returns go
        /// out with their product lines, ingredient lines and optional payment.
        /// </summary>
        private void AddReturnOrders()
        {
            if (IsOnlineV2())
            {
                return;
            }

            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(OrderReturn),
                "POST",
                SynchronizationModelType.Array), async () =>
            {
                // Workers, order, products and ingredients are included because their central ids
                // replace the local foreign keys in the DTO.
                var items = await _dbContext.OrderReturns
                    .Include(t => t.CreatedBy)
                    .Include(t => t.CanceledBy)
                    .Include(t => t.Order)
                    .Include(t => t.OrderReturnLines).ThenInclude(t => t.Product)
                    .Include(t => t.OrderReturnIngredientLines).ThenInclude(t => t.IngredientWarehouse).ThenInclude(t => t.Ingredient)
                    .Include(t => t.OrderReturnIngredientLines).ThenInclude(t => t.IngredientWarehouse).ThenInclude(t => t.Warehouse)
                    .Include(t => t.OrderReturnPayment).ThenInclude(t => t.PaymentMethod)
                    .Where(t => t.NeedSync)
                    .ToListAsync();

                var result = new List<OrderReturnDto>();
                foreach (var item in items)
                {
                    // A return whose order still has ArticulId 0 is left out of this batch. Its
                    // NeedSync flag is not changed here, so the next run of this factory selects
                    // it again and it is sent once its order has an ArticulId. Example: two
                    // flagged returns, one on an order with ArticulId 0 and one on an order with
                    // ArticulId 57, yield a list with one DTO whose OrderId is 57.
                    if (item.Order.ArticulId != 0)
                    {
                        // The return's own Id and WorkerShiftId stay local, while order, workers,
                        // products, ingredients and warehouses become ArticulIds and the payment
                        // method becomes its GuidId. CreatedBy, Product, Ingredient and a present
                        // payment's PaymentMethod are read without checks. A null CanceledBy gives
                        // a null CanceledById, and an ingredient line without a warehouse sends
                        // WarehouseId 0.
                        var dto = new OrderReturnDto
                        {
                            Id = item.Id,
                            WorkerShiftId = item.WorkerShiftId,
                            ReturnDate = item.ReturnDate,
                            CanceledDate = item.CanceledDate,
                            Reason = item.Reason,
                            ReturnToWarehouse = item.ReturnToWarehouse,
                            Status = (int)item.Status,
                            OrderId = item.Order.ArticulId,
                            CreatedById = item.CreatedBy.ArticulId,
                            CanceledById = item.CanceledBy?.ArticulId,
                            SyncId = item.SyncId,
                            OrderReturnLines = item.OrderReturnLines.Select(l => new OrderReturnLineDto
                            {
                                ProductId = l.Product.ArticulId,
                                Quantity = l.Quantity,
                                ProductPrice = l.Price,
                                ProductSellingPrice = l.Price,
                                FinalPrice = l.Amount,
                                SyncId = l.SyncId
                            }).ToList(),
                            OrderReturnIngredientLines = item.OrderReturnIngredientLines.Select(l => new OrderReturnIngredientLineDto
                            {
                                SelfPrice = l.SelfPrice,
                                TotalConsumeCount = l.TotalConsumeCount,
                                IngredientId = l.IngredientWarehouse.Ingredient.ArticulId,
                                WarehouseId = l.IngredientWarehouse.Warehouse?.ArticulId ?? 0,
                                SyncId = l.SyncId
                            }).ToList(),
                            OrderReturnPayment = item.OrderReturnPayment == null ? null : new OrderReturnPaymentDto
                            {
                                Amount = item.OrderReturnPayment.Amount,
                                GuidId = item.OrderReturnPayment.PaymentMethod.GuidId,
                                SyncId = item.OrderReturnPayment.SyncId
                            }
                        };
                        result.Add(dto);
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Registered in every mode. AutoCompleteExternalOrder is sent under the DTO name
        /// AutoCompleteCallCenterOrder, and enum-typed settings go out as their integer values.
        /// </summary>
        private void AddSettings()
        {
            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(ApplicationSetting),
                "POST",
                SynchronizationModelType.Object), async () =>
            {
                List<ApplicationSetting> items = await _dbContext.ApplicationSetting.Where(t => t.NeedSync).ToListAsync();
                // Select is deferred, so each row becomes a DTO only when the caller enumerates
                // the result, and enumerating it twice builds new DTO instances each time.
                return items.Select(t => new ApplicationSettingDto
                {
                    Id = t.Id,
                    ApplicationCashboxType = (int)t.ApplicationCashboxType,
                    AutoCompleteCallCenterOrder = t.AutoCompleteExternalOrder,
                    AutoNavigateNewCompleteOrderView = t.AutoNavigateNewCompleteOrderView,
                    CanCloseShiftIfAnyOrderOpenState = t.CanCloseShiftIfAnyOrderOpenState,
                    CartVersion = (int)t.CartVersion,
                    CloseAndOpenZReportInFiskal = t.CloseAndOpenZReportInFiskal,
                    DayTransitionInReports = t.DayTransitionInReports,
                    EnableWriteCommentPerOrderItem = t.EnableWriteCommentPerOrderItem,
                    GroupingNewOrderItemsInCookingScreen = t.GroupingNewOrderItemsInCookingScreen,
                    IncludeDeliverPrice = t.IncludeDeliverPrice,
                    IsPieceSaleByWeightProhibited = t.IsPieceSaleByWeightProhibited,
                    TableClickStrategy = (int)t.TableClickStrategy,
                    IsQuavonoSettingConfigurated = t.IsQuavonoSettingConfigurated,
                    LockOrderAfterChequePrinted = t.LockOrderAfterChequePrinted,
                    MenuUIVersion = (int)t.MenuUIVersion,
                    OrderBy = (int)t.OrderBy,
                    PrintComboItems = t.PrintComboItems,
                    PrintFiskalChequeInstedDefault = t.PrintFiskalChequeInstedDefault,
                    PrintShiftInfromationWhenItsOpened = t.PrintShiftInfromationWhenItsOpened,
                    PrintShiftOrderInfromationWhenItsClosed = t.PrintShiftOrderInfromationWhenItsClosed,
                    PrintSuccessfulQuavonoPaymentReceipt = t.PrintSuccessfulQuavonoPaymentReceipt,
                    ShiftClosedData = (int)t.ShiftClosedData,
                    SortBy = (int)t.SortBy,
                    SumOnlyClosedOrderInReport = t.SumOnlyClosedOrderInReport,
                    UseStopList = t.UseStopList,
                    СompletedOrderRestoreRestrictionHours = t.СompletedOrderRestoreRestrictionHours,
                    AutoCalculateProductSelfPrice = t.AutoCalculateProductSelfPrice,
                    ResetOrderNumbersWhenShiftClosed = t.ResetOrderNumbersWhenShiftClosed,
                    ClearStopListWhenShiftClosed = t.ClearStopListWhenShiftClosed,
                    UseFiskalPreCheque = t.UseFiskalPreCheque,
                });
            });
        }

        /// <summary>
        /// Registered in every mode. Only the setting rows are queried, and each carries
        /// background, border and foreground colours for the busy, empty and has-order states.
        /// </summary>
        private void AddHallSetting()
        {
            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(HallLayoutGlobalSetting),
                "POST",
                SynchronizationModelType.Object), async () =>
            {
                var items = await _dbContext.HallLayoutGlobalSetting.Where(t => t.NeedSync).ToListAsync();

                return items.Select(t => new HallLayoutGlobalSettingDto()
                {
                    Id = t.Id,
                    BusyBackgroundColor = t.BusyBackgroundColor,
                    BusyBorderBrushColor = t.BusyBorderBrushColor,
                    BusyForegroundColor = t.BusyForegroundColor,
                    EmptyBackgroundColor = t.EmptyBackgroundColor,
                    EmptyBorderBrushColor = t.EmptyBorderBrushColor,
                    EmptyForegroundColor = t.EmptyForegroundColor,
                    HasOrderBackgroundColor = t.HasOrderBackgroundColor,
                    HasOrderBorderBrushColor = t.HasOrderBorderBrushColor,
                    HasOrderForegroundColor = t.HasOrderForegroundColor
                });
            });
        }

        private void AddFavouriteProduct()
        {
            // IsOnline is true for every SynchronizationType except Offline, so favourites are
            // registered only in Offline mode.
            if (IsOnline())
            {
                return;
            }

            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(FavoriteProduct),
                "POST",
                SynchronizationModelType.Object), async () =>
            {
                var items = await _dbContext.FavoriteProducts
                    .Include(f => f.Product)
                    .Where(t => t.NeedSync)
                    .ToListAsync();

                // Both the product's ArticulId and its SyncId are sent. Product is dereferenced
                // without a check, so each flagged favourite needs its product loaded.
                return items.Select(t => new FavouriteProductDto()
                {
                    Id = t.Id,
                    ArticulId = t.ArticulId,
                    Priority = t.Priority,
                    ProductId = t.Product.ArticulId,
                    IsDeleted = t.IsDeleted,
                    ProductSyncId = t.Product.SyncId
                });
            });
        }

        private void AddWarehouses()
        {
            // Skipped only in DoubleFlow mode, the same condition that skips return orders.
            if (IsOnlineV2())
            {
                return;
            }

            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(Warehouse),
                "POST",
                SynchronizationModelType.Object), async () =>
            {
                var items = await _dbContext.Warehouses.Where(t => t.NeedSync).ToListAsync();
                return items.Select(t =>
                    new WarehouseDto
                    {
                        Id = t.Id,
                        IsDeleted = t.IsDeleted,
                        IsMain = t.IsMain,
                        Title = t.Title,
                        ArticulId = t.ArticulId,
                        CompanyId = t.CompanyId,
                        OrgCode = t.OrgCode
                    });
            });
        }

        private void AddTariffModifications()
        {
            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(TariffModification),
                "POST",
                SynchronizationModelType.Object), async () =>
            {
                // Tariff is included because its ArticulId both filters the rows and becomes
                // TariffId.
                var items = await _dbContext.TariffModifications
                    .Include(t => t.Tariff)
                    .Where(x => x.NeedSync)
                    .ToListAsync();

                var result = new List<TariffModificationDto>();
                foreach (var item in items)
                {
                    // Modifications whose tariff has ArticulId 0 are held back the same way as
                    // returns on an order with ArticulId 0. They stay out of the list, but with
                    // NeedSync untouched here they are queried again on the next run. Example:
                    // modifications on tariffs with ArticulId 0 and 12 produce one DTO with
                    // TariffId 12.
                    if (item.Tariff.ArticulId != 0)
                    {
                        var dto =
                            new TariffModificationDto
                            {
                                Title = item.Title,
                                Id = item.Id,
                                IsDeleted = item.IsDeleted,
                                Price = item.Price,
                                TariffId = item.Tariff.ArticulId
                            };
                        result.Add(dto);
                    }
                }

                return result;
            });
        }

        private void AddTariffs()
        {
            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(Tariff),
                "POST",
                SynchronizationModelType.Object), async () =>
            {
                // Tariffs are filtered only by NeedSync, and the DTO carries the local Id without
                // any ArticulId.
                var items = await _dbContext.Tariffs
                    .Where(x => x.NeedSync)
                    .ToListAsync();

                var result = new List<TariffDto>();
                foreach (var item in items)
                {
                    var dto = new TariffDto
                    {
                        Title = item.Title,
                        Id = item.Id,
                        IsDeleted = item.IsDeleted,
                        Price = item.Price
                    };
                    result.Add(dto);
                }

                return result;
            });
        }

        private void AddService()
        {
            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(Service),
                "POST",
                SynchronizationModelType.Object), async () =>
            {
                // No related data is loaded; the entity's BarCode is sent as Barcode.
                var items = await _dbContext.Services
                    .Where(x => x.NeedSync)
                    .ToListAsync();

                var result = new List<ServiceDto>();
                foreach (var item in items)
                {
                    var dto = new ServiceDto
                    {
                        Id = item.Id,
                        IsActive = item.IsActive,
                        IsDeleted = item.IsDeleted,
                        Title = item.Title,
                        Barcode = item.BarCode,
                        Icps = item.Icps,
                        PackageCode = item.PackageCode
                    };
                    result.Add(dto);
                }

                return result;
            });
        }

        /// <summary>
        /// Returns the builder's own dictionary, not a copy. Registrations made on this builder
        /// after the call also show up for the caller, and invoking any value runs its query
        /// against this builder's _dbContext.
        /// </summary>
        public Dictionary<SynchronizationBuilderKey, Func<Task<IEnumerable<IDto>>>> Build()
        {
            return _preparedList;
        }

        private byte[] GetImageBytes(string path)
        {
            string woroot = _webHostEnvironment.WebRootPath;
            int maxSizeMB = 6;
            try
            {
                // WebRootPath and path are joined by plain string concatenation, so path must
                // begin with a directory separator. Example: root wwwroot and path /img/a.png give
                // wwwroot/img/a.png, while img/a.png would give wwwrootimg/a.png.
                FileInfo f = new FileInfo(woroot + path);
                // The limit is inclusive and measured in units of 1,048,576 bytes. 6,291,456 bytes
                // divides to exactly 6.0 and is read, while one byte more is just over 6 and
                // returns null.
                if (f.Exists && (f.Length / 1048576.0) <= maxSizeMB)
                {
                    return System.IO.File.ReadAllBytes(woroot + path);
                }

                return null;
            }
            catch
            {
                // Any exception from building the FileInfo or reading the file also yields null.
                // Callers therefore cannot tell a missing, oversized or unreadable file apart.
                return null;
            }
        }

        private string GetFileExtension(string path)
        {
            try
            {
                // Path.GetExtension returns the extension with its leading dot, for example .png
                // for /img/a.png. Null comes back only when the call throws.
                return System.IO.Path.GetExtension(_webHostEnvironment.WebRootPath + path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the shift summary field by field and adds four totals from reportOverall.
        /// ProductsRevenue is OrderItemsTotal minus TotalSefPrice: 1,500 of items against 900 of
        /// self price gives 600. TotalLoyaltyDiscount takes the shift's TotalBonus, and
        /// TaxPaymentsAmount is always an empty list. Order-type counts and payment amounts are
        /// lazy Select projections over the shift's collections, which become title-and-value pairs
        /// when enumerated. Order types are named through FromOrderTypeToString.
        /// </summary>
        private WorkerShiftOverallDataDto ToOverallData(ShiftOverallResponse shift, ReportOverall reportOverall)
        {
            var result = new WorkerShiftOverallDataDto
            {
                AmountInCashbox = shift.AmountInCashbox,
                CashAfterClosedShift = shift.CashAfterClosedShift,
                CashBeforeOpeningShift = shift.CashBeforeOpeningShift,
                Closed = shift.Closed,
                ClosedBy = shift.ClosedBy,
                Created = shift.Created,
                CreatedBy = shift.CreatedBy,
                Debt = shift.Debt,
                DeliveryPrice = shift.DeliveryPrice,
                DisplayStayOpenedOrderTotal = shift.DisplayStayOpenedOrderTotal,
                Id = shift.Id,
                OrdersCountOrderTypes = shift.OrdersCountOrderTypes.Select(t => new TitleAndValue<int>(t.OrderType.FromOrderTypeToString(), t.Count)),
                PayedDebt = shift.PayedDebt,
                PaymentsAmount = shift.PaymentsAmount.Select(t => new TitleAndValue<decimal>(t.PaymentMethodTitle, t.Amount)),
                StayOpenedOrderTotal = shift.StayOpenedOrderTotal,
                TaxPaymentsAmount = new List<TitleAndValue<decimal>>(),
                TotalAmountInCurrentShift = shift.TotalAmountInCurrentShift,
                TotalCancel = shift.TotalCancel,
                TotalCollection = shift.TotalCollection,
                TotalIncome = shift.TotalIncome,
                TotalOrdersCount = shift.TotalOrdersCount,
                TotalOutcome = shift.TotalOutcome,
                TotalPrePayment = shift.TotalPrePayment,
                TotalReturnedPrePayment = shift.TotalReturnedPrePayment,
                TotalRevenue = shift.TotalRevenue,
                TotalServicePercentage = shift.TotalServicePercentage,
                SelfPriceProductsTotal = reportOverall.SelfPriceProductsTotal,
                OrderItemsTotal = reportOverall.OrderItemsTotal,
                ProductsRevenue = (reportOverall.OrderItemsTotal - reportOverall.TotalSefPrice),
                AverageBill = reportOverall.AverageBill,
                TotalLoyaltyDiscount = shift.TotalBonus
            };

            return result;
        }

        private bool IsOnline()
        {
            // True for every mode other than Offline, DoubleFlow included. A check on IsOnline
            // therefore also covers every mode where IsOnlineV2 is true.
            return SynchronizationType != SynchronizationType.Offline;
        }

        private bool IsOnlineV2()
        {
            // True only for DoubleFlow, so Offline and any other online mode keep the
            // registrations this guards.
            return SynchronizationType == SynchronizationType.DoubleFlow;
        }

        /// <summary>
        /// Public, unlike the other registrations, so code outside the builder can add it. The same
        /// duplicate-key rule applies as for the private Add methods.
        /// </summary>
        public void AddTerminals()
        {
            _preparedList.Add(new SynchronizationBuilderKey(
                typeof(Terminal),
                "POST",
                SynchronizationModelType.Array), async () =>
            {
                // LastLoginWorker is included only so that its ArticulId can be read.
                var items = await _dbContext.Terminals
                    .Include(t => t.LastLoginWorker)
                    .Where(x => x.NeedSync)
                    .ToListAsync();
                // The worker's ArticulId is read only when LastLoginWorkerId is set. A terminal
                // with no recorded login sends null instead of dereferencing a null
                // LastLoginWorker.
                return items.Select(t => new TerminalDto
                {
                    Id = t.Id,
                    Title = t.Title,
                    Token = t.Token,
                    DeviceName = t.DeviceName,
                    DisplayShortName = t.DisplayShortName,
                    LastIpAddress = t.LastIpAddress,
                    LastActiveAt = t.LastActiveAt,
                    IsKDS = t.IsKDS,
                    AppVersion = t.AppVersion,
                    LastUpdateRequestedAt = t.LastUpdateRequestedAt,
                    OSName = t.OSName,
                    OSVersion = t.OSVersion,
                    OSFamily = (int)t.OSFamily,
                    DeviceType = (int)t.DeviceType,
                    LastLoginWorkerId = t.LastLoginWorkerId == null ? null : t.LastLoginWorker.ArticulId,
                    LastLoginAt = t.LastLoginAt,
                });
            });
        }
    }
}
