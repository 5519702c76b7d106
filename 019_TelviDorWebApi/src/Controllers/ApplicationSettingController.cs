/*
 * Serves the settings endpoints of the web API. Most endpoints read or write single-row settings
 * tables through the request's EF Core context, and a few hand the work to injected services.
 * GetInitial gathers the startup payload from the database, the registry-backed provider and
 * several services. Writes to the application, VCR and kitchen-printer settings keep the
 * IMemoryCache keys "ApplicationSetting", "VCR_Setting" and "PrinterKitchenSetting" in step, and
 * UpdateApplicationSettings broadcasts the rebuilt settings over SignalR. Saving or pulling Qrchik
 * settings stores them first and then restarts the integrator socket if it is connected.
 */
using Evnovik.Integration;
using Evnovik.Integration.Panel.Models;
using Evnovik.Integration.Panel;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Loyalty;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Licensing;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Qrchik;
using TelviDor.WebApi.WebSocketClient;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Routes are relative to whatever BaseController declares. Each action uses the one
    /// request-scoped TelviDorDbContext, and the cache entries it touches outlive the request.
    /// </summary>
    public class ApplicationSettingController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly PrinterUploader _printerUploader;
        /// <summary>
        /// Only its Hub state and LastConnectedAt are read, to report the live sync connection.
        /// </summary>
        private readonly SynchronizationHubClient _synchronizationHubClient;
        /// <summary>
        /// Used to push APPLICATION_SETTING_CHANGED to every connected CommonHub client after a
        /// settings save.
        /// </summary>
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly ICancelReasonService _deleteReasonService;
        private readonly IHallLayoutService _hallLayoutService;
        private readonly IFeatureService _featureService;
        private readonly ISettingsService _settingsService;
        private readonly IAppDeviceService _appDeviceService;
        /// <summary>
        /// Shared across requests. A value cached here is served to later calls until an update
        /// action removes or replaces its key.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private readonly IPaymentMethodService _paymentMethodService;
        /// <summary>
        /// Source of the organization code, the synchronization type string and the call-center
        /// flag used by GetGlobalSetting.
        /// </summary>
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IServiceService _serviceService;
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly IPanelEvnovikApiService _panelEvnovikApiService;
        private readonly IImageService _imageService;

        /// <summary>
        /// All dependencies come from DI. The ICancelReasonService is kept in _deleteReasonService
        /// and supplies DeleteReasons in the initial data.
        /// </summary>
        public ApplicationSettingController(
            TelviDorDbContext dbContext,
            PrinterUploader printerUploader,
            SynchronizationHubClient synchronizationHubClient,
            IHubContext<CommonHub> hubContext,
            ICancelReasonService deleteReasonService,
            IHallLayoutService hallLayoutService,
            IFeatureService featureService,
            ISettingsService settingsService,
            IAppDeviceService appDeviceService,
            IMemoryCache memoryCache,
            IPaymentMethodService paymentMethodService,
            IRegEditValueProvider regEditValueProvider,
            IServiceService serviceService,
            ISynchronizationApiClient synchronizationApiClient,
            IPanelEvnovikApiService panelEvnovikApiService,
            IImageService imageService)
        {
            _dbContext = dbContext;
            _printerUploader = printerUploader;
            _synchronizationHubClient = synchronizationHubClient;
            _hubContext = hubContext;
            _deleteReasonService = deleteReasonService;
            _hallLayoutService = hallLayoutService;
            _featureService = featureService;
            _settingsService = settingsService;
            _appDeviceService = appDeviceService;
            _memoryCache = memoryCache;
            _paymentMethodService = paymentMethodService;
            _synchronizationApiClient = synchronizationApiClient;
            _panelEvnovikApiService = panelEvnovikApiService;
            _regEditValueProvider = regEditValueProvider;
            _serviceService = serviceService;
            _imageService = imageService;
        }


        [HttpPost("resync-printer")]
        public async Task<IActionResult> ResyncPrinter()
        {
            // Whatever UploadPrinters returns is passed back under 200 OK without being inspected.
            var result = await _printerUploader.UploadPrinters(true);
            return Ok(result);
        }
        [HttpGet("webalipos/connection")]
        public WebEvnovikConnectionDto GetWeEvnovikConnectionState()
        {
            // State is true only for HubConnectionState.Connected, so Connecting, Reconnecting and
            // Disconnected all report false. Date is the client's last connection time and can be
            // set while State is false.
            return new WebEvnovikConnectionDto { State = _synchronizationHubClient.Hub.State == Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected, Date = _synchronizationHubClient.LastConnectedAt };
        }

        [HttpGet("initial2")]
        public async Task<IActionResult> GetBaseSettingV2()
        {
            // Unlike "initial", this version fails with BadRequest when the plan lookup fails,
            // instead of falling back to SubscriptionPlan.General.
            var tariffTypeResult = await _appDeviceService.GetSubscriptionPlan();
            if (!tariffTypeResult.IsSuccess)
            {
                return BadRequest(Result.CreateFail(tariffTypeResult.ErrorCode));
            }

            var initial = await GetInitial();
            // GetInitial asks for the plan again. This overwrite makes the response carry the
            // value that was just checked to be successful.
            initial.ApplicationSetting.SubscriptionPlan = tariffTypeResult.Value;
            return Ok(Result<InitialData>.CreateSuccess(initial));
        }

        [HttpGet("initial")]
        public async Task<IActionResult> GetBaseSetting()
        {
            // Returns the bare InitialData, not wrapped in Result as "initial2" does.
            var result = await GetInitial();
            return Ok(result);
        }

        private async Task<InitialData> GetInitial()
        {
            // The direct _dbContext queries below are awaited one after another because a single
            // DbContext does not allow parallel operations. Running them under Task.WhenAll would
            // throw.
            var deliveryPrices = await _dbContext.DeliveryPrices.ToListAsync();
            // The projection runs in SQL, so only these columns and the joined combo item Title
            // are loaded. ComboItemId becomes the child product and ProductId the parent.
            var comboItems = await _dbContext.ProductComboItems.Select(x => new ProductComboItemDto
            {
                ChildProductId = x.ComboItemId,
                Count = x.Count,
                ParentProductId = x.ProductId,
                ProductTitle = x.ComboItem.Title
            }).ToListAsync();

            // Only an active VCR configuration is sent. The value is null when none is active.
            var vCRSetting = await _dbContext.VCRSettings.FirstOrDefaultAsync(t => t.IsActive);
            var paymentMethods = await _paymentMethodService.GetcashboxPaymentMethods();
            var applicationSetting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            var globalApplicationSetting = GetGlobalSetting();
            var webEvnovikSetting = await _dbContext.WebEvnovikSetting.FirstOrDefaultAsync();

            var services = await _serviceService.GetDesktopServices();

            // A failed lookup is not fatal here; the DTO below falls back to
            // SubscriptionPlan.General.
            var subscriptionPlan = await _appDeviceService.GetSubscriptionPlan();

            var hallLayoutSetting = await _hallLayoutService.GetHallLayoutGlobalSetting();
            var deleteReasons = await _deleteReasonService.GetAll();
            // Null when the token matches no terminal or the lookup throws, so startup data still
            // loads without a terminal.
            var terminalData = await GetTerminal();

            var tillaSetting = await _dbContext.TillaSettings.FirstOrDefaultAsync();




            var resultDto = new ApplicationMainSettingDto
            {
                OrgCode = _regEditValueProvider.GetOrganizationCode(),
                ApplicationType = globalApplicationSetting.ApplicationType,
                SynchronizationType = globalApplicationSetting.SynchronizationType,
                ApplicationSetting = applicationSetting,
                SubscriptionPlan = subscriptionPlan.IsSuccess ? subscriptionPlan.Value : SubscriptionPlan.General,
            };
            resultDto.Features = await _featureService.All();

            // Accounts stay enabled for every synchronization type except WithoutTerminal.
            resultDto.IsAccountEnable = globalApplicationSetting.SynchronizationType != SynchronizationType.WithoutTerminal;
            resultDto.DeliveryAggregatorSetting = new DeliveryAggregatorSettingDto
            {
                Aggregators = await _dbContext.DeliveryAggregatorsSetting
                   .Where(t => t.IsEnabled && t.Type != DeliveryAggregatorType.None)
                   .Select(t => t.Type)
                   .ToListAsync()
            };

            // Both checks must pass: an active SMS config and an active, non-empty "order
            // completed" template. Because of &&, the template query runs only when the first
            // check is true.
            resultDto.CanUseSmsCheckbox = await _dbContext.SmsConfig.AnyAsync(t => t.IsActive) && await _dbContext.SmsTemplates.AnyAsync(t => t.Type == SmsTemplateType.InformationOfOrderIsCompleted && !string.IsNullOrEmpty(t.Template) && t.IsActive);

            // TillaConfig is null both when no row exists and when the row is disabled, so a
            // non-null TillaConfig always has IsEnabled true.
            resultDto.TillaConfig = tillaSetting?.IsEnabled == true ? new TillaConfig { IsEnabled = tillaSetting.IsEnabled } : null;

            // Requires a WebEvnovikSetting row whose printers are synced, and a synchronization
            // type other than the enum's default (zero) value.
            resultDto.ShouldAttachPrinterFromWebEvnovik = webEvnovikSetting != null && webEvnovikSetting.PrintersSynced && globalApplicationSetting.SynchronizationType != default(SynchronizationType);

            // The top level repeats ApplicationType and SynchronizationType. Features, aggregator,
            // SMS and Tilla flags live only inside ApplicationSetting.
            var result = new InitialData
            {
                DeliveryPrices = deliveryPrices,
                ComboItems = comboItems,
                VCRSetting = vCRSetting,
                PaymentMethods = paymentMethods,
                ApplicationType = globalApplicationSetting.ApplicationType,
                SynchronizationType = globalApplicationSetting.SynchronizationType,
                ApplicationSetting = resultDto,
                Services = services,
                HallLayoutSetting = hallLayoutSetting,
                Terminal = terminalData,
                DeleteReasons = deleteReasons
            };
            return result;
        }

        [HttpGet("pre-order")]
        public Task<PreOrderSetting> GetPreOrderSetting()
        {
            // Returns the first row, or null when the table is empty.
            return _dbContext.PreOrderSetting.FirstOrDefaultAsync();
        }

        [HttpPut("pre-order")]
        public async Task<IActionResult> UpdatePreOrderSetting(PreOrderSetting preOrderSetting)
        {
            // Update marks every property modified, so each column is overwritten from the body,
            // including ones the client left at their defaults. If the key is unset and
            // store-generated, EF Core inserts a new row instead.
            _dbContext.PreOrderSetting.Update(preOrderSetting);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpGet("main")]
        public async Task<IActionResult> GetApplicationSetting2()
        {
            // On a cache hit no database read happens. UpdateApplicationSettings removes this key,
            // so the next call after a save reloads it.
            if (!_memoryCache.TryGetValue("ApplicationSetting", out ApplicationMainSettingDto resultDto))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.MaxValue);

                var applicationSetting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
                var globalApplicationSetting = GetGlobalSetting();
                // A slimmer DTO than the one GetInitial builds: no OrgCode, Features,
                // SubscriptionPlan or integration flags are set.
                resultDto = new ApplicationMainSettingDto
                {
                    ApplicationType = globalApplicationSetting.ApplicationType,
                    SynchronizationType = globalApplicationSetting.SynchronizationType,
                    ApplicationSetting = applicationSetting
                };

                _memoryCache.Set("ApplicationSetting", resultDto, cacheEntryOptions);
            }
            return Ok(resultDto);
        }


        [HttpGet("global")]
        public ApplicationGlobalSettingDto GetGloalSetting()
        {
            return GetGlobalSetting();
        }

        [HttpGet("vcr/all")]
        public async Task<IEnumerable<VCRDevice>> GetVCRDevices()
        {
            var result = await _dbContext.VCRDevices.ToListAsync();
            return result;
        }



        private ApplicationGlobalSettingDto GetGlobalSetting()
        {
            // Read fresh on every call, so changes on the provider side show up without a restart.
            var synchronizationCode = _regEditValueProvider.GetApplicationSynchronizationType();
            var isCallCenter = _regEditValueProvider.IsCallCenter;
            // TabletApp unless the provider reports a call-center install.
            var applicationType = ApplicationType.TabletApp;
            if (isCallCenter) applicationType = ApplicationType.CallCenter;
            var result = new ApplicationGlobalSettingDto
            {
                ApplicationType = applicationType,
                CanUseCashBack = false,
                SynchronizationType = OrganizationTypeHelper.DetermineTypeByString(synchronizationCode),
            };
            return result;
        }

        [HttpGet("app")]
        public async Task<IActionResult> GetApplicationSetting()
        {
            var result = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            var baseUrl = $"{Request.Scheme}://{Request.Host}";
            // This changes the tracked entity only in memory. Nothing saves it here, so the
            // database keeps the relative path.
            result.MobileAppBackgroundImagePath = !string.IsNullOrWhiteSpace(result.MobileAppBackgroundImagePath) ? baseUrl + result.MobileAppBackgroundImagePath : null;
            return Ok(result);
        }

        [HttpGet("vcr")]
        public async Task<IActionResult> GetVCRSetting()
        {
            // First row whatever its IsActive flag, unlike "vcr/active".
            var result = await _dbContext.VCRSettings.FirstOrDefaultAsync();
            return Ok(result);
        }

        [HttpGet("vcr/active")]
        public async Task<IActionResult> GetActiveVCRSetting()
        {
            var result = await _dbContext.VCRSettings.FirstOrDefaultAsync(t => t.IsActive);
            return Ok(result);
        }

        [HttpPut("vcr")]
        public async Task<IActionResult> UpdateVCRSetting([FromBody] VCRSetting vCRSetting)
        {
            // Update overwrites all columns from the body, as with the pre-order setting.
            _dbContext.VCRSettings.Update(vCRSetting);
            await _dbContext.SaveChangesAsync();
            var cacheEntryOptions = new MemoryCacheEntryOptions()
              .SetSlidingExpiration(TimeSpan.MaxValue);
            // The entry is always dropped and re-added only for an active setting. Saving an
            // inactive one leaves "VCR_Setting" empty, and the cached object is the request body
            // itself.
            _memoryCache.Remove("VCR_Setting");
            if (vCRSetting.IsActive) _memoryCache.Set("VCR_Setting", vCRSetting, cacheEntryOptions);

            return Ok(Result.Success);
        }

        [HttpPut("app")]
        public async Task<IActionResult> UpdateApplicationSettings([FromBody] ApplicationSettingDto dto)
        {
            // The single settings row is loaded as a tracked entity, so the assignments below are
            // what SaveChangesAsync writes.
            var applicationSetting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            // When ImageChanged is false, the stored image is left alone even if an image is sent.
            if (dto.ImageChanged)
            {
                // The old file is deleted before the new one is saved. When the image is cleared,
                // the path becomes null.
                _imageService.DeleteImages(new[] { applicationSetting.MobileAppBackgroundImagePath });
                if (dto.MobileAppBackgroundImage != null)
                    applicationSetting.MobileAppBackgroundImagePath = _imageService.SaveImage(dto.MobileAppBackgroundImage.ImagesByte, dto.MobileAppBackgroundImage.Extension ?? ".jpg").Item1;
                else
                    applicationSetting.MobileAppBackgroundImagePath = null;
            }


            // Each setting is copied by hand, so a new setting needs a line here. Several names
            // differ between DTO and entity, for example AutoCompleteCallCenterOrder goes to
            // AutoCompleteExternalOrder and VCRDeviceId goes to ExternalVCRDeviceId.
            applicationSetting.IncludeDeliverPrice = dto.IncludeDeliverPrice;
            applicationSetting.LockOrderAfterChequePrinted = dto.LockOrderAfterChequePrinted;
            applicationSetting.OrderBy = dto.OrderBy;
            applicationSetting.PrintComboItems = dto.PrintComboItems;
            applicationSetting.SortBy = dto.SortBy;
            applicationSetting.SumOnlyClosedOrderInReport = dto.SumOnlyClosedOrderInReport;
            applicationSetting.AutoCompleteExternalOrder = dto.AutoCompleteCallCenterOrder;
            applicationSetting.ApplicationCashboxType = dto.CashboxType;
            applicationSetting.ShiftClosedData = dto.ShiftClosedData;
            applicationSetting.CanCloseShiftIfAnyOrderOpenState = dto.CanCloseShiftIfAnyOrderOpenState;
            applicationSetting.СompletedOrderRestoreRestrictionHours = dto.СompletedOrderRestoreRestrictionHours;
            applicationSetting.AutoNavigateNewCompleteOrderView = dto.AutoNavigateNewCompleteOrderView;
            applicationSetting.CartVersion = dto.CartVersion;
            applicationSetting.PrintFiskalChequeInstedDefault = dto.PrintFiskalChequeInstedDefault;
            applicationSetting.CloseAndOpenZReportInFiskal = dto.CloseAndOpenZReportInFiskal;
            applicationSetting.IsQuavonoSettingConfigurated = dto.IsQuavonoSettingConfigurated;
            applicationSetting.DayTransitionInReports = dto.DayTransitionInReports;
            applicationSetting.ExternalVCRDeviceId = dto.VCRDeviceId;
            applicationSetting.EnableWriteCommentPerOrderItem = dto.EnableCommentPerOrderItem;
            applicationSetting.MenuUIVersion = dto.MenuUIVersion;
            applicationSetting.IsPieceSaleByWeightProhibited = dto.IsPieceSaleByWeightProhibited;
            applicationSetting.PrintSuccessfulQuavonoPaymentReceipt = dto.PrintSuccessfulQuavonoPaymentReceipt;
            applicationSetting.UseStopList = dto.UseStopList;
            applicationSetting.TableClickStrategy = dto.TableClickStrategy;
            applicationSetting.ResetOrderNumbersWhenShiftClosed = dto.ResetOrderNumbersWhenShiftClosed;
            applicationSetting.ClearStopListWhenShiftClosed = dto.ClearStopListWhenShiftClosed;
            applicationSetting.WorkerShiftPrintItemSortType = dto.WorkerShiftPrintItemSortType;
            applicationSetting.UseFiskalPreCheque = dto.UseFiskalPreCheque;
            applicationSetting.IsMandatoryMarkingScanDeferredAllowed = dto.IsMandatoryMarkingScanDeferredAllowed;


            await _dbContext.SaveChangesAsync();

            // Evicted so that "main" rebuilds from the saved row on its next call.
            _memoryCache.Remove("ApplicationSetting");

            // Rebuilt after the save so the broadcast carries the committed values, including
            // integration flags that "main" does not compute.
            var newApplicationSettingDto = await GetInitial();

            // Only the ApplicationMainSettingDto part is pushed, not the whole InitialData.
            await _hubContext.Clients.All.SendAsync("APPLICATION_SETTING_CHANGED",
                newApplicationSettingDto.ApplicationSetting);

            return Ok(Result.Success);
        }


        [HttpPut("telegram")]
        public async Task<IActionResult> UpdateTelegramSetting([FromBody] TelegramSetting telegramSetting)
        {
            try
            {
                // The remote update runs first. Any exception ends the request with BadRequest
                // before the local row is touched.
                await _synchronizationApiClient.UpdateTelegramSetting(MapperHelper.Map(telegramSetting));
            }
            catch
            {
                return BadRequest(Result.CreateFail(Constants.SomethingWentWrong));
            }

            // Reached only when the remote call did not throw.
            _dbContext.TelegramSettings.Update(telegramSetting);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpGet("telegram")]
        public Task<TelegramSetting> GetTelegramSetting()
        {
            return _dbContext.TelegramSettings.FirstOrDefaultAsync();
        }

        [HttpGet("tasnif")]
        public Task<TasnifSetting> GetTasnifSetting([FromServices] ITasnifSettingService tasnifSettingService)
        {
            // The service comes from DI for this action alone through FromServices, not through
            // the constructor.
            return tasnifSettingService.GetAsync();
        }

        [HttpPut("tasnif")]
        public async Task<IActionResult> UpdateTasnifSetting([FromBody] TasnifSetting tasnifSetting, [FromServices] ITasnifSettingService tasnifSettingService)
        {
            await tasnifSettingService.UpdateAsync(tasnifSetting);
            return Ok(Result.Success);
        }

        [HttpPut("printer-kitchen")]
        public async Task<IActionResult> UpdatePrinterKitchenSetting([FromBody] PrinterKitchenSetting printerKitchenSetting)
        {
            // Marking the entity Modified writes every column of this one entity, with no graph
            // traversal to related entities.
            _dbContext.Entry(printerKitchenSetting).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();
            var cacheEntryOptions = new MemoryCacheEntryOptions()
              .SetSlidingExpiration(TimeSpan.MaxValue);
            // The cache then holds the request body itself, not a copy read back from the
            // database.
            _memoryCache.Remove("PrinterKitchenSetting");
            _memoryCache.Set("PrinterKitchenSetting", printerKitchenSetting, cacheEntryOptions);

            return Ok(Result.Success);
        }

        [HttpGet("printer-kitchen")]
        public Task<PrinterKitchenSetting> GetPrinterKitchenSetting()
        {
            return _dbContext.PrinterKitchenSetting.FirstOrDefaultAsync();
        }


        [HttpGet("synchronization")]
        public Task<SynchronizationSetting> GetSynchronizationSetting()
        {
            return _dbContext.SynchronizationSetting.FirstOrDefaultAsync();
        }

        [HttpPut("synchronization")]
        public async Task<IActionResult> UpdateSynchronizationSetting(SynchronizationSettingDto synchronizationSettingDto)
        {
            // Only CanSync comes from the DTO. The other columns keep their stored values, but the
            // explicit Modified state writes the whole row.
            var sync = await _dbContext.SynchronizationSetting.FirstOrDefaultAsync();
            sync.CanSync = synchronizationSettingDto.CanSync;

            _dbContext.Entry(sync).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }



        [HttpGet("mobile-background")]
        public async Task<IActionResult> GetMobileBackgroundImage()
        {
            var applicationSetting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();
            var baseUrl = $"{Request.Scheme}://{Request.Host}";
            // Same URL building as "app". The response is just an object holding ImageUrl, which
            // is null when no image is stored.
            string imageUrl = string.IsNullOrWhiteSpace(applicationSetting.MobileAppBackgroundImagePath) ? null : baseUrl + applicationSetting.MobileAppBackgroundImagePath;
            return Ok(new { ImageUrl = imageUrl });
        }


        [HttpGet("kitchen-ui")]
        public async Task<IActionResult> GetKitchenUISetting()
        {
            // Kitchen colors are projected into the shared color DTO. The distribution endpoint
            // reads the other pair of columns from the same rows.
            var result = await _dbContext.KitchenAndDistributionUISetting.Select(t => new BackgroundAndForegroundColorDto
            {
                Background = t.OrderTypeBackgroundColorInKitchenView,
                Foreground = t.OrderTypeTextColorInKitchenView,
                Id = t.Id,
                OrderType = t.OrderType
            }).ToListAsync();

            return Ok(result);
        }

        [HttpGet("distributtion-ui")]
        public async Task<IActionResult> GetDistributtionSetting()
        {
            var result = await _dbContext.KitchenAndDistributionUISetting.Select(t => new BackgroundAndForegroundColorDto
            {
                Background = t.OrderTypeBackgroundColorInDistributionView,
                Foreground = t.OrderTypeTextColorInDistributionView,
                Id = t.Id,
                OrderType = t.OrderType
            }).ToListAsync();

            return Ok(result);
        }

        [HttpPost("distributtion-ui")]
        public async Task<IActionResult> UpdateDistributtionSetting(IEnumerable<BackgroundAndForegroundColorDto> backgroundAndForegroundColorDtos)
        {
            // The lambda writes only the distribution-view columns. Kitchen colors on the same
            // rows stay unchanged.
            await UpdateKitchenOrDistributtionUISetting(backgroundAndForegroundColorDtos,
                    (dto, model) =>
                    {
                        model.OrderTypeBackgroundColorInDistributionView = dto.Background;
                        model.OrderTypeTextColorInDistributionView = dto.Foreground;
                    });
            // The helper only changes tracked entities, so this save is what persists them.
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPost("kitchen-ui")]
        public async Task<IActionResult> UpdateKitchenSetting(IEnumerable<BackgroundAndForegroundColorDto> backgroundAndForegroundColorDtos)
        {
            await UpdateKitchenOrDistributtionUISetting(backgroundAndForegroundColorDtos,
                (dto, model) =>
                {
                    model.OrderTypeBackgroundColorInKitchenView = dto.Background;
                    model.OrderTypeTextColorInKitchenView = dto.Foreground;
                });
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }


        /// <summary>
        /// Loads every row and, for each, looks for a DTO with the same Id. Rows with no match stay
        /// unchanged, DTOs with unknown Ids are ignored, and with duplicate Ids the first one wins.
        /// The DTO's OrderType is not used, and saving is left to the caller.
        /// </summary>
        private async Task UpdateKitchenOrDistributtionUISetting(IEnumerable<BackgroundAndForegroundColorDto> backgroundAndForegroundColorDtos, Action<BackgroundAndForegroundColorDto, KitchenAndDistributionUISetting> updateAction)
        {
            var models = await _dbContext.KitchenAndDistributionUISetting.ToListAsync();
            foreach (var item in models)
            {
                var updateItem = backgroundAndForegroundColorDtos.FirstOrDefault(f => f.Id == item.Id);
                if (updateItem != null) updateAction.Invoke(updateItem, item);
            }
        }

        private async Task<TerminalDataDto> GetTerminal()
        {
            try
            {
                // GetTerminalToken comes from BaseController. Any failure there or in the query is
                // caught below.
                var terminalToken = GetTerminalToken();

                // The query matches on the token and returns only Id and IsKDS.
                var terminal = await _dbContext.Terminals.Where(t => t.Token == terminalToken)
                 .Select(t => new TerminalDataDto()
                 {
                     Id = t.Id,
                     IsKDS = t.IsKDS
                 })
                 .FirstOrDefaultAsync();



                return terminal;
            }
            catch (Exception)
            {
                return null;
            }
        }


        [HttpGet("qr-payment")]
        public async Task<IActionResult> GetQrPayment(CancellationToken ct = default)
        {
            var apiResult = await _panelEvnovikApiService.GetQrPaymentAsync(ct);

            // The same mapped body is sent on success and on failure; only the status code
            // differs.
            var result = Evnovik.Integration.IntegrationResultMapper.FromApiResult<Evnovik.Integration.Panel.Models.QrPaymentResponse>(apiResult);

            if (!apiResult.IsSuccess)
                return BadRequest(result);

            return Ok(result);
        }

        // Qrchik and stop-list settings (the desktop's QrchikSettingModelViewModel and
        // StopListSettingViewModel).
        [HttpGet("qrchik")]
        public Task<QrchikSetting> GetQrchikSetting()
        {
            // AsNoTracking returns a detached snapshot of the stored row rather than any instance
            // this context already tracks. After PullAsync this gives the values now in the
            // database.
            return _dbContext.QrchikSettings.AsNoTracking().FirstOrDefaultAsync();
        }

        [HttpPost("qrchik")]
        public async Task<IActionResult> UpdateQrchikSetting([FromBody] QrchikSetting dto, [FromServices] IntegratorWebSocketClient integratorWebSocketClient)
        {
            // Works as an upsert: a missing row is created and added before the fields are copied.
            var setting = await _dbContext.QrchikSettings.FirstOrDefaultAsync();
            if (setting == null)
            {
                setting = new QrchikSetting();
                _dbContext.QrchikSettings.Add(setting);
            }

            setting.IsActive = dto.IsActive;
            setting.OrgId = dto.OrgId;
            setting.HostUrl = dto.HostUrl;
            setting.WebSocketUrl = dto.WebSocketUrl;
            setting.Token = dto.Token;
            setting.PrechequeTimeout = dto.PrechequeTimeout;
            // Saved before the socket reload, so a reconnect reads the new settings.
            await _dbContext.SaveChangesAsync();

            await ReloadQrchikSocket(integratorWebSocketClient);
            return Ok(Result.Success);
        }

        [HttpPost("qrchik/pull")]
        public async Task<IActionResult> PullQrchikSetting([FromServices] QrchikSettingPuller qrchikSettingPuller, [FromServices] IntegratorWebSocketClient integratorWebSocketClient)
        {
            // A false result from the puller becomes BadRequest, and the socket is not touched.
            if (!await qrchikSettingPuller.PullAsync())
            {
                return BadRequest(Result<QrchikSetting>.CreateFail(Constants.SomethingWentWrong));
            }

            await ReloadQrchikSocket(integratorWebSocketClient);
            // Returns the stored setting after the pull, as read back through GetQrchikSetting.
            return Ok(Result<QrchikSetting>.CreateSuccess(await GetQrchikSetting()));
        }

        /// <summary>
        /// A running Qrchik socket is restarted on the new settings; one not started yet is left
        /// to its hosted service, which starts it once the settings allow.
        /// </summary>
        private static async Task ReloadQrchikSocket(IntegratorWebSocketClient integratorWebSocketClient)
        {
            if (integratorWebSocketClient.IsConnected)
            {
                await integratorWebSocketClient.ReconnectAsync();
            }
        }

        [HttpGet("stoplist")]
        public Task<StopListSetting> GetStopListSetting([FromServices] IStopListSettingService stopListSettingService)
        {
            // Reads and updates here go entirely through IStopListSettingService; this controller
            // adds no caching or broadcast for them.
            return stopListSettingService.GetAsync();
        }

        [HttpPut("stoplist")]
        public async Task<IActionResult> UpdateStopListSetting([FromBody] StopListSetting setting, [FromServices] IStopListSettingService stopListSettingService)
        {
            await stopListSettingService.UpdateAsync(setting);
            return Ok(Result.Success);
        }
    }
}
