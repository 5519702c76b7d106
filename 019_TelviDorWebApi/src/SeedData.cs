/*
 * Fills an empty or partly filled database with default rows for receipt and kitchen printing,
 * order numbering, screen styles, accounts, payment methods, transaction categories and other
 * settings, so the application starts with a working configuration. Seed is the single entry point
 * and runs a fixed chain of blocks, each guarded by an existence query, so a second run on a
 * seeded database adds nothing. The private helpers only add entities to the shared context, and
 * Seed decides when they are written. Some blocks save at once; the rest stay tracked until the
 * save after AddMainAccounts, and that save must come before HandleDefaultPaymentMethod, which
 * looks the new main accounts up in the database. The injected provider's IsCallCenter flag
 * chooses between a call-center set and a point-of-sale set of order-number providers,
 * worker-percent items and accounts.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Services;
using Telvidor.Application.Extensions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi
{
    /// <summary>
    /// Holds one context for the whole run. Every helper adds to that same context, so whatever
    /// they track is written by whichever SaveChangesAsync call in Seed or HandleSms comes next,
    /// not by the helper that added it.
    /// </summary>
    public class SeedData
    {
        /// <summary>
        /// Shared by Seed and all helpers. Entities added through it stay tracked until the next
        /// SaveChangesAsync, which writes all pending entities together, whichever block added
        /// them.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Read for IsCallCenter in three places (order-number providers, worker-percent items,
        /// collection account) and for the synchronization type string at the end of Seed.
        /// </summary>
        private readonly IRegEditValueProvider _regEditValueProvider;

        /// <summary>
        /// Stores both dependencies without checking them; nothing is queried until Seed is called.
        /// </summary>
        public SeedData(TelviDorDbContext dbContext, IRegEditValueProvider regEditValueProvider)
        {
            _dbContext = dbContext;
            _regEditValueProvider = regEditValueProvider;
        }

        /// <summary>
        /// Order matters. The printer blocks, the call-center order-number provider, the
        /// application setting and the TV style are saved as soon as they are added. Point-of-sale
        /// providers and everything from the worker block on are only tracked until the save after
        /// AddMainAccounts. If an exception is thrown before that save, the early rows stay and the
        /// tracked ones are lost, and the next run adds them again because their guards still find
        /// nothing.
        /// </summary>
        public async Task Seed()
        {
            // The four base printer rows (dine-in, delivery, pre-order, take-away) are created
            // only when the table is completely empty. A table holding any row, of any type, is
            // left alone by this block even if some of these types are missing.
            if (!await _dbContext.PrinterSettings.AnyAsync())
            {
                // Only the dine-in row hides the order number and sets ShowServicePercentageTitle
                // and SplitTakeAwayAndTableOrder; the other three show the number and leave those
                // two flags at their property defaults.
                var defaultSetting = new PrinterSetting()
                {
                    OrderType = Domain.Entities.OrderType.DineIn,
                    ShowLogoTop = false,
                    ShowLogoBottom = false,
                    ShowOrderNumber = false,
                    FooterFontSize = 14,
                    FooterFontWeight = 700,
                    HeaderFontSize = 14,
                    HeaderFontWeight = 700,
                    OrderNumberFontSize = 14,
                    OrderNumberFontWeight = 700,
                    LogoBottomHeigth = 100,
                    LogoTopWidth = 100,
                    ShowServicePercentageTitle = true,
                    SplitTakeAwayAndTableOrder = true,
                    QuavonoTextFontSize = 14,
                    QuavonoTextFontWeight = 700,
                    QuavonoText = "Сканируйте qr код и оплатите заказ",
                    ItemsFontSize = 14,
                    ItemsFontWeight = 400,
                    TotalsFontSize = 16,
                    TotalsFontWeight = 700
                };

                PrinterSetting deliverOrderSetting = new PrinterSetting()
                {
                    OrderType = Domain.Entities.OrderType.Delivery,
                    ShowLogoTop = false,
                    ShowLogoBottom = false,
                    ShowOrderNumber = true,
                    FooterFontSize = 14,
                    FooterFontWeight = 700,
                    HeaderFontSize = 14,
                    HeaderFontWeight = 700,
                    OrderNumberFontSize = 14,
                    OrderNumberFontWeight = 700,
                    LogoBottomHeigth = 100,
                    LogoTopWidth = 100,
                    QuavonoTextFontSize = 14,
                    QuavonoTextFontWeight = 700,
                    QuavonoText = "Сканируйте qr код и оплатите заказ",
                    ItemsFontSize = 14,
                    ItemsFontWeight = 400,
                    TotalsFontSize = 16,
                    TotalsFontWeight = 700
                };

                PrinterSetting preOrderSetting = new PrinterSetting()
                {
                    OrderType = Domain.Entities.OrderType.PreOrder,
                    ShowLogoTop = false,
                    ShowLogoBottom = false,
                    ShowOrderNumber = true,
                    FooterFontSize = 14,
                    FooterFontWeight = 700,
                    HeaderFontSize = 14,
                    HeaderFontWeight = 700,
                    OrderNumberFontSize = 14,
                    OrderNumberFontWeight = 700,
                    LogoBottomHeigth = 100,
                    LogoTopWidth = 100,
                    QuavonoTextFontSize = 14,
                    QuavonoTextFontWeight = 700,
                    QuavonoText = "Сканируйте qr код и оплатите заказ",
                    ItemsFontSize = 14,
                    ItemsFontWeight = 400,
                    TotalsFontSize = 16,
                    TotalsFontWeight = 700
                };

                PrinterSetting takeAwaySetting = new PrinterSetting()
                {
                    OrderType = Domain.Entities.OrderType.TakeAway,
                    ShowLogoTop = false,
                    ShowLogoBottom = false,
                    ShowOrderNumber = true,
                    FooterFontSize = 14,
                    FooterFontWeight = 700,
                    HeaderFontSize = 14,
                    HeaderFontWeight = 700,
                    OrderNumberFontSize = 14,
                    OrderNumberFontWeight = 700,
                    LogoBottomHeigth = 100,
                    LogoTopWidth = 100,
                    QuavonoTextFontSize = 14,
                    QuavonoTextFontWeight = 700,
                    QuavonoText = "Сканируйте qr код и оплатите заказ",
                    ItemsFontSize = 14,
                    ItemsFontWeight = 400,
                    TotalsFontSize = 16,
                    TotalsFontWeight = 700
                };

                _dbContext.PrinterSettings.AddRange(defaultSetting, deliverOrderSetting,
                    preOrderSetting, takeAwaySetting);
                // Saved before the kiosk check runs. On a fresh database this block writes four
                // rows and the next block adds the fifth.
                await _dbContext.SaveChangesAsync();
            }

            // This row is checked by order type, not by table emptiness, so a table that already
            // holds the four base rows still gets a KioskOrder row. Example: with four rows and no
            // kiosk row, the first guard fails, this one passes and one row is added and saved.
            if (!await _dbContext.PrinterSettings.AnyAsync(t => t.OrderType == Domain.Entities.OrderType.KioskOrder))
            {
                var pickupSetting = new PrinterSetting()
                {
                    OrderType = Domain.Entities.OrderType.KioskOrder,
                    ShowLogoTop = false,
                    ShowLogoBottom = false,
                    ShowOrderNumber = true,
                    FooterFontSize = 14,
                    FooterFontWeight = 700,
                    HeaderFontSize = 14,
                    HeaderFontWeight = 700,
                    OrderNumberFontSize = 14,
                    OrderNumberFontWeight = 700,
                    LogoBottomHeigth = 100,
                    LogoTopWidth = 100,
                    QuavonoTextFontSize = 14,
                    QuavonoTextFontWeight = 700,
                    ItemsFontSize = 14,
                    ItemsFontWeight = 400,
                    TotalsFontSize = 16,
                    TotalsFontWeight = 700,
                    QuavonoText = "Сканируйте qr код и оплатите заказ"
                };
                _dbContext.PrinterSettings.Add(pickupSetting);
                await _dbContext.SaveChangesAsync();
            }

            // In call-center mode one CallCenter provider (numbers 1 to 100, group A) is added
            // only when the table is completely empty; a provider of any type already present
            // suppresses it. It is saved immediately.
            if (_regEditValueProvider.IsCallCenter)
            {
                if (!_dbContext.OrderNumberProviders.Any())
                {
                    var defaultCallCenterOrderNumberProveder = new OrderNumberProvider()
                    {
                        StartNumber = 1,
                        EndNumber = 100,
                        OrderType = OrderType.CallCenter,
                        GroupNumber = "A"
                    };

                    _dbContext.OrderNumberProviders.Add(defaultCallCenterOrderNumberProveder);

                    await _dbContext.SaveChangesAsync();
                }
            }
            else
            {
                // Loaded without tracking as a read-only snapshot for the in-memory type checks
                // below; nothing in this list is changed or saved.
                List<OrderNumberProvider> orderNumberProviders = await _dbContext.OrderNumberProviders.AsNoTracking().ToListAsync();

                // Each point-of-sale default covers numbers 1 to 100 in group A. This set has five
                // types and no CallCenter provider.
                OrderNumberProvider defaultDineInOrderNumberProveder = new OrderNumberProvider()
                {
                    StartNumber = 1,
                    EndNumber = 100,
                    OrderType = OrderType.DineIn,
                    GroupNumber = "A"
                };

                OrderNumberProvider defaultPreOrderNumberProveder = new OrderNumberProvider()
                {
                    StartNumber = 1,
                    EndNumber = 100,
                    OrderType = OrderType.PreOrder,
                    GroupNumber = "A"
                };

                OrderNumberProvider defaultDeliveryOrderNumberProveder = new OrderNumberProvider()
                {
                    StartNumber = 1,
                    EndNumber = 100,
                    OrderType = OrderType.Delivery,
                    GroupNumber = "A"
                };

                OrderNumberProvider defaultTakeOrderNumberProveder = new OrderNumberProvider()
                {
                    StartNumber = 1,
                    EndNumber = 100,
                    OrderType = OrderType.TakeAway,
                    GroupNumber = "A"
                };

                OrderNumberProvider defaultKioskOrderNumberProveder = new OrderNumberProvider()
                {
                    StartNumber = 1,
                    EndNumber = 100,
                    OrderType = OrderType.KioskOrder,
                    GroupNumber = "A"
                };

                OrderNumberProvider[] orderNumberProviders1 = new[] { defaultDineInOrderNumberProveder, defaultPreOrderNumberProveder,
                    defaultDeliveryOrderNumberProveder, defaultTakeOrderNumberProveder, defaultKioskOrderNumberProveder
                };

                // Adds only the order types missing from the snapshot. Example: with DineIn and
                // TakeAway providers present, PreOrder, Delivery and KioskOrder are added. They
                // are only tracked here and are written by the save after AddMainAccounts.
                foreach (var item in orderNumberProviders1)
                {
                    if (!orderNumberProviders.Any(x => x.OrderType == item.OrderType))
                    {
                        _dbContext.Add(item);
                    }
                }
            }

            #region AppSetting
            // Created once when the table is empty and saved at once, like the printer and TV
            // blocks.
            if (!await _dbContext.ApplicationSetting.AnyAsync())
            {
                _dbContext.ApplicationSetting.Add(new ApplicationSetting()
                {
                    AutoNavigateNewCompleteOrderView = true,
                    IncludeDeliverPrice = true,
                    PrintComboItems = true,
                    LockOrderAfterChequePrinted = false,
                    EnableWriteCommentPerOrderItem = true,
                    UseStopList = true
                });
                await _dbContext.SaveChangesAsync();
            }
            #endregion

            #region TVStyle
            // Colors are stored as semicolon-separated red;green;blue strings and paddings as four
            // semicolon-separated left;top;right;bottom values, matching the RGB and LTRB suffixes
            // of the property names. Five ready and five waiting numbers are shown, each in two
            // columns.
            if (!_dbContext.TvControlsStyle.Any())
            {
                TvControlsStyle defaultStyle = new TvControlsStyle()
                {
                    ReadyOrderNumberBackgroundColorRGB = "255;255;255",
                    ReadyOrderNumberFontAttribute = Domain.Entities.FontAttributesForXamarin.None,
                    ReadyOrderNumberFontSize = 80,
                    ReadyOrderNumberPaddingLTRB = "0;0;0;0",
                    ReadyOrderNumberTextColorRGB = "255;255;255",
                    TvType = TvType.Standard,
                    WaitingOrderNumberFontAttribute = Domain.Entities.FontAttributesForXamarin.None,
                    WaitingOrderNumberFontSize = 80,
                    WaitingOrderNumberPaddingLTRB = "0;0;0;0",
                    WaitingOrderNumberTextColorRGB = "255;255;255",
                    WaitingOrdersBackgroundColorRGB = "255;255;255",
                    CurrentOrderControlHeight = "1.5*",
                    WaitingOrdersControlWidth = "1.5*",
                    CurrentOrderNumberBackgroundColorRGB = "255;255;255",
                    CurrentOrderNumberFontAttribute = Domain.Entities.FontAttributesForXamarin.None,
                    CurrentOrderNumberFontSize = 80,
                    CurrentOrderNumberPaddingLTRB = "0;0;0;0",
                    CurrentOrderNumberTextColorRGB = "255;255;255",
                    ReadyOrdersDisplayCount = 5,
                    WaitingOrdersDisplayCount = 5,
                    WaitingOrdersHeaderText = "Готовятся",
                    WaitingOrdersHeaderTextFontSize = 40,
                    ReadyOrdersTextHeaderFontSize = 40,
                    ReadyOrdersHeaderText = "Готовые",
                    CurrentOrdersTextHeaderFontSize = 40,
                    CurrentOrdersHeaderText = "Готов",
                    WaitingOrdersTextHeaderFontAttribute = Domain.Entities.FontAttributesForXamarin.None,
                    CurrentOrderNumberTextHeaderColorRGB = "255;255;255",
                    CurrentOrderNumberTextHeaderFontAttribute = FontAttributesForXamarin.None,
                    ReadyOrderNumberTextHeaderColorRGB = "255;255;255",
                    ReadyOrdersColumnsCount = 2,
                    ReadyOrdersTextHeaderFontAttribute = FontAttributesForXamarin.None,
                    WaitingOrderNumberTextHeaderColorRGB = "255;255;255",
                    WaitingOrdersColumnsCount = 2
                };
                _dbContext.TvControlsStyle.Add(defaultStyle);
                await _dbContext.SaveChangesAsync();
            }
            #endregion

            #region worker
            // Stays null unless this run creates the first worker; the condition at the end of
            // Seed reads it to tell whether a worker was added during this call.
            Worker fakeWorker = null;
            if (!await _dbContext.Workers.AnyAsync())
            {
                // Created only when no worker exists at all. The first worker is an admin with
                // code 1234 and one WorkerPermission per name returned by Permissions.All(). It is
                // only tracked here and is written by the save after AddMainAccounts.
                fakeWorker = new Worker()
                {
                    Code = "1234",
                    Name = "Admin",
                    WorkerType = WorkerType.Admin,
                    Permissions = Permissions.All().Select(t => new WorkerPermission { Name = t }).ToList()
                };

                _dbContext.Workers.Add(fakeWorker);
            }
            #endregion

            // Font types are stored as the int values of KitchenPrinterFontType. Product, order
            // number and order type lines are bold at size 14; other text is regular at size 12.
            if (!_dbContext.PrinterKitchenSetting.Any())
            {
                PrinterKitchenSetting defaultSetting = new PrinterKitchenSetting()
                {
                    ProductFontSize = 14,
                    ProductFontType = (int)KitchenPrinterFontType.Bold,
                    OrderNumberFontSize = 14,
                    OrderNumberFontType = (int)KitchenPrinterFontType.Bold,
                    OthersFontType = (int)KitchenPrinterFontType.Regular,
                    OthersFontSize = 12,
                    OrderTypeFontSize = 14,
                    OrderTypeFontType = (int)KitchenPrinterFontType.Bold
                };

                _dbContext.PrinterKitchenSetting.Add(defaultSetting);
            }

            #region VCR
            // Only the Russian profile is seeded. AddVcr only tracks the row, and the later save
            // writes it.
            if (!await _dbContext.VCRSettings.AnyAsync())
                AddVcr(VCRType.Russian);
            #endregion

            // One percent row per order type, five in all: CallCenter is included, KioskOrder is
            // not, and call-center mode makes no difference here. All other fields keep their
            // property defaults.
            if (!await _dbContext.OrderTypePercents.AnyAsync())
            {
                OrderTypePercent orderTypeCallCenter = new OrderTypePercent
                {
                    OrderType = Domain.Entities.OrderType.DineIn
                };
                OrderTypePercent orderTypeCallCenter2 = new OrderTypePercent
                {
                    OrderType = Domain.Entities.OrderType.PreOrder
                };
                OrderTypePercent orderTypeCallCenter3 = new OrderTypePercent
                {
                    OrderType = Domain.Entities.OrderType.Delivery
                };
                OrderTypePercent orderTypeCallCenter4 = new OrderTypePercent
                {
                    OrderType = Domain.Entities.OrderType.TakeAway
                };

                OrderTypePercent orderTypeCallCenter5 = new OrderTypePercent
                {
                    OrderType = Domain.Entities.OrderType.CallCenter
                };

                _dbContext.OrderTypePercents.AddRange(orderTypeCallCenter, orderTypeCallCenter2,
                    orderTypeCallCenter3, orderTypeCallCenter4, orderTypeCallCenter5);
            }

            // All three sending flags start switched on.
            if (!await _dbContext.TelegramSettings.AnyAsync())
            {
                _dbContext.TelegramSettings.Add(new TelegramSetting()
                {
                    SendCheques = true,
                    SendCanceledCheques = true,
                    SendChequesWhenShiftClosed = true
                });
            }

            #region WPC (worker percent configurations)
            // One parent setting owns the items. Adding the parent with its item list attached is
            // enough, because EF Core tracks the whole graph reachable from an added entity.
            if (!await _dbContext.WorkerPercentSettings.AnyAsync())
            {
                WorkerPercentSetting workerPercentSetting = new WorkerPercentSetting();

                List<WorkerPercentSettingItem> workers = new List<WorkerPercentSettingItem>();

                // Point-of-sale mode gets items for pre-order, take-away, dine-in and delivery.
                // Call-center mode gets a single CallCenter item. Neither set includes KioskOrder.
                if (!_regEditValueProvider.IsCallCenter)
                {
                    workers = new List<WorkerPercentSettingItem>()
                        {
                            new WorkerPercentSettingItem()
                            {
                                OrderType = Domain.Entities.OrderType.PreOrder
                            },
                            new WorkerPercentSettingItem()
                            {
                                OrderType =Domain.Entities.OrderType.TakeAway
                            },
                            new WorkerPercentSettingItem()
                            {
                                OrderType = Domain.Entities.OrderType.DineIn
                            },
                            new WorkerPercentSettingItem()
                            {
                                OrderType = Domain.Entities.OrderType.Delivery
                            }
                        };
                }
                else
                {
                    workers = new List<WorkerPercentSettingItem>()
                        {
                            new WorkerPercentSettingItem()
                            {
                                OrderType = Domain.Entities.OrderType.CallCenter
                            }
                        };
                }

                workerPercentSetting.WorkerPercentSettingItems = workers;

                _dbContext.WorkerPercentSettings.Add(workerPercentSetting);
            }
            #endregion

            #region Synchronization
            // Every sync flag starts true except FillTable.
            if (!await _dbContext.SynchronizationSetting.AnyAsync())
            {
                _dbContext.SynchronizationSetting.Add(new SynchronizationSetting()
                {
                    CanSync = true,
                    FillTable = false,
                    SyncCategoriesAndProducts = true,
                    SyncCustomersAndAddressess = true,
                    SyncHallsAndTables = true,
                    SyncIncomesAndItems = true,
                    SyncIngredeints = true,
                    SyncOrders = true,
                    SyncProviders = true,
                    SyncRecipesAndItems = true,
                    SyncShifts = true,
                    SyncWorkers = true
                });
            }
            #endregion

            #region UnitTypes
            // FirstOrDefaultAsync has no ordering, so when several KG rows exist the one returned
            // can be any of them, deleted or not.
            var kgUnitType = await _dbContext.UnitTypes.FirstOrDefaultAsync(t => t.SystemUnitType == SystemUnitType.KG);

            // Three outcomes: no KG row at all creates a new one; the returned row is soft-deleted
            // and no other live KG row exists, so it is restored; otherwise nothing changes.
            // Example: with row 3 deleted and row 7 live, either row may be returned and both
            // paths leave the table as it is, while row 3 alone is restored.
            if (kgUnitType is null)
            {
                kgUnitType = new UnitType()
                {
                    SystemUnitType = SystemUnitType.KG,
                    Title = "Кг"
                };

                _dbContext.UnitTypes.Add(kgUnitType);
            }
            else if (kgUnitType.IsDeleted == true && !await _dbContext.UnitTypes.AnyAsync(t =>
                t.SystemUnitType == SystemUnitType.KG && (!t.IsDeleted && t.Id != kgUnitType.Id)))
            {
                // Restoring the existing row keeps its Id instead of adding a second KG unit type
                // next to the deleted one.
                kgUnitType.IsDeleted = false;
            }
            #endregion

            #region KitchenAndDistributionView

            // Adds four rows, one each for dine-in, take-away, delivery and pre-order; KioskOrder
            // and CallCenter get none.
            if (!await _dbContext.KitchenAndDistributionUISetting.AnyAsync())
                AddKitchenAndDistributtionUISetting();

            #endregion

            #region KioskUISetting

            // Colors are hex strings in #RRGGBB form, mostly one red and white. The logo sizes are
            // 100 and the inactivity period is 15 seconds.
            if (!await _dbContext.KioskUISetting.AnyAsync())
            {
                _dbContext.KioskUISetting.Add(new KioskUISetting()
                {
                    CategorySelectedColor = "#D2042D",
                    ConfirmButtonBackgroundColor = "#D2042D",
                    ConfirmButtonForegroundColor = "#FFFFFF",
                    FooterBackgroundColor = "#D2042D",
                    FooterForegroundColor = "#FFFFFF",
                    HeaderImageHorizontalAlignment = 1,
                    HeaderImageLogoHeight = 100,
                    HeaderImageLogoWidth = 100,
                    InactivityPeriodInSeconds = 15,
                    ModalImageLogoHeight = 100,
                    ModalImageLogoWidth = 100,
                    NumericUpDownBackgroundColor = "#D2042D",
                    NumericUpDownForegroundColor = "#FFFFFF",
                    RejectButtonBackgroundColor = "#D2042D",
                    RejectButtonForegroundColor = "#FFFFFF",
                    CartListBoxLineColor = "#D2042D",
                    RoundedMinusButtonBackgroundColor = "#D2042D",
                    RoundedMinusButtonForegroundColor = "#D2042D",
                    RoundedPlusButtonBackgroundColor = "#D2042D",
                    RoundedPlusButtonForegroundColor = "#D2042D",
                    PriceForegroundColor = "#D2042D",
                });
            }
            #endregion

            #region Kiosk Product package setting
            // Created with every property at its default value.
            if (!await _dbContext.KioskProductPackageSetting.AnyAsync())
            {
                _dbContext.KioskProductPackageSetting.Add(new KioskProductPackageSetting());
            }
            #endregion

            // Only adds categories to the context; they are written by the save after
            // AddMainAccounts.
            await AddDefaultTranscationCategoies();

            #region AutomationAcceptSetting
            // Notify and AutoAccept both start false. The time spans are stored as starting
            // values: 30 minutes for NotifyBefore, 10 for ReNotificationInterval, 5 for
            // UnableToPostponeLeftTime and 60 for AutoAcceptBeforeReservedAt.
            if (!await _dbContext.PreOrderSetting.AnyAsync())
            {
                _dbContext.PreOrderSetting.Add(new PreOrderSetting()
                {
                    Notify = false,
                    NotifyBefore = TimeSpan.FromMinutes(30),
                    ReNotificationInterval = TimeSpan.FromMinutes(10),
                    UnableToPostponeLeftTime = TimeSpan.FromMinutes(5),
                    AutoAccept = false,
                    AutoAcceptBeforeReservedAt = TimeSpan.FromMinutes(60)
                });
            }

            #endregion

            #region Hall layout setting 

            // Each of the three table states (empty, has-order, busy) gets a background,
            // foreground and border color as R;G;B strings.
            if (!await _dbContext.HallLayoutGlobalSetting.AnyAsync())
            {
                _dbContext.HallLayoutGlobalSetting.Add(new HallLayoutGlobalSetting()
                {
                    EmptyBackgroundColor = "255;255;255",
                    EmptyForegroundColor = "0;0;0",
                    EmptyBorderBrushColor = "154;39;255",
                    HasOrderBackgroundColor = "154;39;255",
                    HasOrderForegroundColor = "255;255;255",
                    HasOrderBorderBrushColor = "255;255;255",
                    BusyBorderBrushColor = "255;0;0",
                    BusyForegroundColor = "255;255;255",
                    BusyBackgroundColor = "255;36;36"
                });
            }

            #endregion

            // Only tracks the accounts, so the save on the next line is what makes them visible to
            // later queries.
            await AddMainAccounts();

            // Must come before HandleDefaultPaymentMethod. Its account lookups are database
            // queries, which do not see entities that are only tracked. On a fresh database,
            // skipping this save would make those lookups return null, and reading Id would throw.
            await _dbContext.SaveChangesAsync();

            // Adds only the payment methods that are missing; the next line saves them.
            await HandleDefaultPaymentMethod();

            await _dbContext.SaveChangesAsync();

            // HandleSms saves on its own whenever it adds templates.
            await HandleSms();

            // This last save runs only when this call created the first worker and the
            // synchronization type string is not "1".
            if (fakeWorker != null && _regEditValueProvider.GetApplicationSynchronizationType() != "1")
            {
                await _dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Each default category is created only when no item of its type value exists (1, 4, 6, 7,
        /// 8 and 9). Checking items, not category titles, means a renamed category still counts as
        /// present.
        /// </summary>
        private async Task AddDefaultTranscationCategoies()
        {
            #region OpenAndClose Transaction category

            // Only the OpenShift item is checked, but the category carries three items. A database
            // that has an OpenShift item and no CloseShift or CashTransaction item gets none of
            // them from this block.
            if (!await _dbContext.PaymentTransactionCategoryItems.AnyAsync(f => f.TransactionCategoryType == PaymentTransactionCategoryType.OpenShift))
            {
                var defaultCategory = new PaymentTransactionCategory()
                {
                    Title = "Смены",
                    NeedSync = true,
                    IsMain = true,
                    PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem>()
                    {
                        new PaymentTransactionCategoryItem()
                        {
                            // The three shift items are the only defaults with DisplayInTheCash
                            // set to true; every other default item here sets it to false.
                            TransactionCategoryType = PaymentTransactionCategoryType.OpenShift,
                            DisplayInTheCash = true,
                            Title = "Открытие смены",
                            NeedSync = true
                        },
                        new PaymentTransactionCategoryItem()
                        {
                            TransactionCategoryType = PaymentTransactionCategoryType.CloseShift,
                            DisplayInTheCash = true,
                            Title = "Закрытие смены",
                            NeedSync = true
                        },
                        new PaymentTransactionCategoryItem()
                        {
                            TransactionCategoryType = PaymentTransactionCategoryType.CashTransaction,
                            DisplayInTheCash = true,
                            Title = "Кассовые операции",
                            NeedSync = true,
                        },
                    }
                };

                // Adding the category also adds its items through graph tracking; nothing in this
                // method saves.
                _dbContext.PaymentTransactionCategories.Add(defaultCategory);
            }
            #endregion

            #region Transfer Transaction category

            // Each remaining category holds a single item of the type its guard checks for, so
            // each of these guards matches exactly what its block adds.
            if (!await _dbContext.PaymentTransactionCategoryItems.AnyAsync(f => f.TransactionCategoryType == PaymentTransactionCategoryType.AccountTransfer))
            {
                var defaultCategory = new PaymentTransactionCategory()
                {
                    Title = "Переводы",
                    NeedSync = true,
                    IsMain = true,
                    PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem>()
                    {
                        new PaymentTransactionCategoryItem()
                        {
                            TransactionCategoryType = PaymentTransactionCategoryType.AccountTransfer,
                            DisplayInTheCash = false,
                            NeedSync = true,
                            Title = "Переводы"
                        }
                    }
                };

                _dbContext.PaymentTransactionCategories.Add(defaultCategory);
            }
            #endregion

            #region ExternalPaymentSource Transaction category

            if (!await _dbContext.PaymentTransactionCategoryItems.AnyAsync(f => f.TransactionCategoryType == PaymentTransactionCategoryType.ExternalPaymentSource))
            {
                var defaultCategory = new PaymentTransactionCategory()
                {
                    Title = "Оплаты без кассовой смены",
                    NeedSync = true,
                    IsMain = true,
                    PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem>()
                    {
                        new PaymentTransactionCategoryItem()
                        {
                            TransactionCategoryType = PaymentTransactionCategoryType.ExternalPaymentSource,
                            DisplayInTheCash = false,
                            NeedSync = true,
                            Title = "Внешние источники"
                        }
                    }
                };

                _dbContext.PaymentTransactionCategories.Add(defaultCategory);
            }

            #endregion

            #region Debts Transaction category

            if (!await _dbContext.PaymentTransactionCategoryItems.AnyAsync(f => f.TransactionCategoryType == PaymentTransactionCategoryType.Debts))
            {
                var defaultCategory = new PaymentTransactionCategory()
                {
                    Title = "Взаиморасчеты с поставщиками",
                    NeedSync = true,
                    IsMain = true,
                    PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem>()
                    {
                        new PaymentTransactionCategoryItem()
                        {
                            TransactionCategoryType = PaymentTransactionCategoryType.Debts,
                            DisplayInTheCash = false,
                            NeedSync = true,
                            Title = "Взаиморасчеты с поставщиками"
                        }
                    }
                };

                _dbContext.PaymentTransactionCategories.Add(defaultCategory);
            }
            #endregion

            #region PostponedOrder Transaction category

            if (!await _dbContext.PaymentTransactionCategoryItems.AnyAsync(f => f.TransactionCategoryType == PaymentTransactionCategoryType.PostponedOrder))
            {
                var defaultCategory = new PaymentTransactionCategory()
                {
                    Title = "Отложенные заказы",
                    NeedSync = true,
                    IsMain = true,
                    PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem>()
                    {
                        new PaymentTransactionCategoryItem()
                        {
                            TransactionCategoryType = PaymentTransactionCategoryType.PostponedOrder,
                            DisplayInTheCash = false,
                            NeedSync = true,
                            Title = "Отложенные заказы"
                        }
                    }
                };

                _dbContext.PaymentTransactionCategories.Add(defaultCategory);
            }
            #endregion

            #region OrderCancelReasons Transaction category

            if (!await _dbContext.PaymentTransactionCategoryItems.AnyAsync(f => f.TransactionCategoryType == PaymentTransactionCategoryType.OrderCancelReasons))
            {
                var defaultCategory = new PaymentTransactionCategory()
                {
                    Title = "Отмена заказов",
                    NeedSync = true,
                    IsMain = true,
                    PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItem>()
                    {
                        new PaymentTransactionCategoryItem()
                        {
                            TransactionCategoryType = PaymentTransactionCategoryType.OrderCancelReasons,
                            DisplayInTheCash = false,
                            NeedSync = true,
                            Title = "Отмена заказа"
                        }
                    }
                };

                _dbContext.PaymentTransactionCategories.Add(defaultCategory);
            }
            #endregion
        }

        #region main accoutn
        /// <summary>
        /// A main cash account and a main card account are created whenever the extension lookups
        /// return null. A main collection account is added only outside call-center mode.
        /// Everything is only tracked, and Seed saves it before the payment methods need it.
        /// </summary>
        private async Task AddMainAccounts()
        {
            var cashMain = await _dbContext.GetMainCashAccount();
            if (cashMain is null)
            {
                _dbContext.Accounts.Add(new Account()
                {
                    IsMain = true,
                    Title = "Наличная касса",
                    NeedSync = true,
                    Type = AccountType.CashBox
                });
            }

            var cardMain = await _dbContext.GetMainCardAccount();
            if (cardMain is null)
            {
                _dbContext.Accounts.Add(new Account()
                {
                    IsMain = true,
                    NeedSync = true,
                    Title = "Безналичный расчет",
                    Type = AccountType.Card
                });
            }

            if (!_regEditValueProvider.IsCallCenter)
            {
                var collection = await _dbContext.GetMainCollectionAccount();
                if (collection is null)
                {
                    _dbContext.Accounts.Add(new Account()
                    {
                        IsMain = true,
                        NeedSync = true,
                        Title = "Инкасация",
                        Type = AccountType.Collection
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// Four methods, each keyed by a fixed GuidId string and checked on its own, so a missing
        /// one is re-created without touching the others. Cash links to the main CashBox account;
        /// the other three all link to the main Card account. Each lookup is a database query, so
        /// those main accounts must already be saved when this runs.
        /// </summary>
        private async Task HandleDefaultPaymentMethod()
        {
            if (!await _dbContext.PaymentMethods.AnyAsync(t => t.GuidId == "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37"))
            {
                var cachMainAccount =
                   await _dbContext.Accounts.FirstOrDefaultAsync(t => t.Type == Domain.Enumerations.AccountType.CashBox && t.IsMain);
                _dbContext.PaymentMethods.Add(new PaymentMethod()
                {
                    GuidId = "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37",
                    NeedSync = true,
                    Title = "Наличные",
                    TitleInCheque = "Наличные",
                    Type = Domain.Enumerations.PaymentType.Cash,
                    AccountId = cachMainAccount.Id
                });
            }
            if (!await _dbContext.PaymentMethods.AnyAsync(t => t.GuidId == "3C9889C8-1A85-4172-B3BA-0B0C91F05411"))
            {
                var cardMainAccount =
                   await _dbContext.Accounts.FirstOrDefaultAsync(t => t.Type == Domain.Enumerations.AccountType.Card && t.IsMain);

                _dbContext.PaymentMethods.Add(new PaymentMethod()
                {
                    GuidId = "3C9889C8-1A85-4172-B3BA-0B0C91F05411",
                    NeedSync = true,
                    Title = "Карта",
                    TitleInCheque = "Карта",
                    Type = Domain.Enumerations.PaymentType.CreditCard,
                    AccountId = cardMainAccount.Id,
                });
            }
            // Marked fiscal and fiscalized externally, unlike the other three defaults.
            if (!await _dbContext.PaymentMethods.AnyAsync(t => t.GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF"))
            {
                var currentAccount = await _dbContext.Accounts
                    .FirstOrDefaultAsync(t => t.Type == AccountType.Card && t.IsMain);
                _dbContext.PaymentMethods.Add(new PaymentMethod()
                {
                    GuidId = "C4AAD2B3-8D99-4BD2-9647-8806136556CF",
                    NeedSync = true,
                    Title = "Безналичный расчет",
                    TitleInCheque = "Безналичный расчет",
                    Type = PaymentType.FreeBankAccount,
                    AccountId = currentAccount.Id,
                    IsFiscal = true,
                    IsFiscalizedExternally = true,
                });
            }
            // The only default with IsAvailableOnPos false; it shares the main Card account with
            // the two card-type methods above.
            if (!await _dbContext.PaymentMethods.AnyAsync(t => t.GuidId == "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC"))
            {
                var currentAccount =
                    await _dbContext.Accounts.FirstOrDefaultAsync(t => t.Type == AccountType.Card && t.IsMain);

                _dbContext.PaymentMethods.Add(new PaymentMethod()
                {
                    GuidId = "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC",
                    NeedSync = true,
                    Title = "Корпоративная карта",
                    TitleInCheque = "Корпоративная карта",
                    Type = PaymentType.CreditCard,
                    AccountId = currentAccount.Id,
                    IsAvailableOnPos = false
                });
            }
        }

        /// <summary>
        /// Builds one VCRSetting for the given VCR type, with fixed service and delivery codes and
        /// VAT off at 0 percent. It only tracks the row; Seed saves it later.
        /// </summary>
        private void AddVcr(VCRType vCRType)
        {
            VCRSetting vCRSetting = new VCRSetting()
            {
                ServiceIcps = "10202002003000001",
                ServiceTitle = "Обслуживание",
                ServiceBarcode = "-",
                DeliverBarcode = "-",
                DeliverTitle = "Доставка",
                DeliverIcps = "10112006004000000",
                UseVAT = false,
                VATPercent = 0,
                VCR = vCRType,
                ServicePackageCode = "1372974",
                DeliverPackageCode = "1202229",
            };

            _dbContext.VCRSettings.Add(vCRSetting);
        }

        /// <summary>
        /// Calls the factory once per order type because each call returns a new object. Setting
        /// OrderType four times on one shared instance would leave a single tracked entity carrying
        /// the last type. Only tracks the rows; Seed saves them later.
        /// </summary>
        private void AddKitchenAndDistributtionUISetting()
        {
            var dineInSetting = GetDefaultKitchenAndDistributtionUISetting();
            dineInSetting.OrderType = OrderType.DineIn;

            var tkawaySetting = GetDefaultKitchenAndDistributtionUISetting();
            tkawaySetting.OrderType = OrderType.TakeAway;

            var deliverySetting = GetDefaultKitchenAndDistributtionUISetting();
            deliverySetting.OrderType = OrderType.Delivery;

            var preSetting = GetDefaultKitchenAndDistributtionUISetting();
            preSetting.OrderType = OrderType.PreOrder;
            _dbContext.KitchenAndDistributionUISetting.Add(dineInSetting);
            _dbContext.KitchenAndDistributionUISetting.Add(tkawaySetting);
            _dbContext.KitchenAndDistributionUISetting.Add(preSetting);
            _dbContext.KitchenAndDistributionUISetting.Add(deliverySetting);
        }

        /// <summary>
        /// Returns a fresh instance on every call, with black text on a white background in both
        /// the kitchen and distribution views. OrderType is left unset for the caller to fill in.
        /// </summary>
        private KitchenAndDistributionUISetting GetDefaultKitchenAndDistributtionUISetting()
        {
            return new KitchenAndDistributionUISetting()
            {
                OrderTypeTextColorInDistributionView = "#000000",
                OrderTypeTextColorInKitchenView = "#000000",
                OrderTypeBackgroundColorInKitchenView = "#ffffff",
                OrderTypeBackgroundColorInDistributionView = "#ffffff"
            };
        }

        /// <summary>
        /// Adds two inactive templates only when the table is empty and saves them at once,
        /// separately from the saves in Seed.
        /// </summary>
        private async Task HandleSms()
        {
            if (!await _dbContext.SmsTemplates.AnyAsync())
            {
                // The doubled braces are escapes in an interpolated string, so the stored text
                // holds literal {OrderNumber} and {Total} placeholders and nothing is interpolated
                // here.
                _dbContext.SmsTemplates.Add(new SmsTemplate()
                {
                    IsActive = false,
                    Type = SmsTemplateType.InformationOfOrderIsCompleted,
                    Template = $"Vash nomer zakaza:{{OrderNumber}},Summa:{{Total}}"
                });

                _dbContext.SmsTemplates.Add(new SmsTemplate()
                {
                    IsActive = false,
                    Type = SmsTemplateType.OrderReceived,
                    Template = $"Kuerer viexal"
                });

                await _dbContext.SaveChangesAsync();
            }
        }
    }
}
