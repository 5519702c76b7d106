/*
 * Serves kiosk clients over HTTP with five endpoints: settings, menu, printer layout, order
 * creation and order status. The settings endpoint first awaits the setting puller, then reads the
 * UI settings, package settings and suggestion rows. It gathers every product id those rows
 * reference into one list and fetches those products in a single call to the menu provider. Local
 * functions then resolve ids against that keyed result. Relative image and media paths are made
 * absolute with the request's scheme and host. Order creation and status are passed straight
 * through to the payment service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Services.Kiosk;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TelviDor.Domain.Entities;
using TelviDor.WebApi.Models.Options;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Holds no per-request state of its own; every field is an injected dependency assigned once
    /// in the constructor.
    /// </summary>
    public class KioskController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<KioskController> _logger;
        private readonly KioskSettingPuller _kioskSettingPuller;
        private readonly KioskMenuProvider _kioskMenuProvider;
        private readonly KioskPaymentService _kioskPaymentService;
        private readonly KioskOption _kioskOption;

        public KioskController(
            TelviDorDbContext dbContext,
            ILogger<KioskController> logger,
            KioskSettingPuller kioskSettingPuller,
            KioskMenuProvider kioskMenuProvider,
            KioskPaymentService kioskPaymentService,
            IOptions<KioskOption> kioskOption)
        {
            _dbContext = dbContext;
            _logger = logger;
            _kioskSettingPuller = kioskSettingPuller;
            _kioskMenuProvider = kioskMenuProvider;
            _kioskPaymentService = kioskPaymentService;
            // Only the options value is kept, read once here; of its members, only TestPayment is
            // used below.
            _kioskOption = kioskOption.Value;
        }

        [HttpGet("setting")]
        public async Task<IActionResult> GetSetting()
        {
            // The pull is awaited before any query below, so the reads start only after it has
            // completed.
            await _kioskSettingPuller.PullAsync();

            var baseUrl = GetBaseUrl();

            var kioskUISetting = await _dbContext.KioskUISetting.AsNoTracking().FirstOrDefaultAsync();

            // A missing row becomes a default instance, so the static Map and the property reads
            // below never receive null.
            kioskUISetting ??= new KioskUISetting();

            var kioskProductPackageSetting = await _dbContext.KioskProductPackageSetting.AsNoTracking()
                .FirstOrDefaultAsync();

            // Same fallback as above: with no package row, MinimumOrderAmount takes its default
            // and there is no bag id.
            kioskProductPackageSetting ??= new KioskProductPackageSetting();

            var kisokSuggestionProducts = await _dbContext.KioskSuggestionProducts
                .AsNoTracking()
                .OrderBy(t => t.Id)
                .ToListAsync();

            // A null id list is treated as empty rather than failing.
            var autoAddOneBagProductsIdList = kioskProductPackageSetting.AutoAddOneBagProductsIdList ?? Enumerable.Empty<int>() ;

            // This copy keeps only the configured ids and is returned unchanged in PackageSetting;
            // the list built next also collects the bag and suggestion ids used for the product
            // fetch.
            var productsIdList = autoAddOneBagProductsIdList.ToList();
            
            var autoAddOneBagProducts = new List<int>(productsIdList);
            
            if (kioskProductPackageSetting.ProductBagId.HasValue)
            {
                autoAddOneBagProducts.Add(kioskProductPackageSetting.ProductBagId.Value);
            }

            // Example: configured ids [3,5], bag 9, and one suggestion row for product 7
            // suggesting [5,8]. These give the fetch list [3,5,9,7,5,8]. Duplicates such as 5 are
            // passed on as they are.
            foreach (var kisokSuggestionProduct in kisokSuggestionProducts)
            {
                autoAddOneBagProducts.Add(kisokSuggestionProduct.ProductId);
                autoAddOneBagProducts.AddRange(kisokSuggestionProduct.SuggestionProductsIdList ?? Enumerable.Empty<int>());
            }

            var products = await _kioskMenuProvider.GetProducts(autoAddOneBagProducts);

            // Returns null when the id was not among the fetched products.
            ProductKioskDto GetProduct(int id)
            {
                if (!products.TryGetValue(id, out var product))
                {
                    return null;
                }

                return product;
            }

            // Like GetProduct, but also returns null for a product that has any modifier groups.
            // Only products without modifier groups can therefore serve as the bag or appear as
            // suggestions.
            ProductKioskDto GetProductSimple(int id)
            {
                var product = GetProduct(id);

                if (product == null || product.ModifierGroups.Count > 0)
                    return null;

                return product;
            }

            // Never returns null: an unknown id yields a placeholder with only Id set. As a
            // result, AutoAddOnePackageProductsList has the same length and order as
            // productsIdList.
            ProductKioskDto GetProductDull(int id)
            {
                var product = GetProduct(id);

                if (product == null)
                {
                    product = new ProductKioskDto
                    {
                        Id = id
                    };
                }

                return product;
            }

            // Null when no bag id is configured, when the bag product was not fetched, or when it
            // has modifier groups. In all three cases ProductPackageId below is also null, even if
            // the setting holds an id.
            var productPackage = kioskProductPackageSetting.ProductBagId != null
                ? GetProductSimple(kioskProductPackageSetting.ProductBagId.Value)
                : null;

            // Product may be null if its id was not fetched. SuggestionProductsList keeps only ids
            // that resolve to products without modifier groups, so it can be shorter than
            // SuggestionProductsIdList, which is passed through untouched.
            KisokSuggestionProductDto Map(KioskSuggestionProduct t)
            {
                return new KisokSuggestionProductDto
                {
                    Id = t.Id,
                    ProductId = t.ProductId,
                    IsActive = t.IsActive,
                    Product = GetProduct(t.ProductId),
                    SuggestionProductsIdList = t.SuggestionProductsIdList,
                    SuggestionProductsList = (t.SuggestionProductsIdList ?? Enumerable.Empty<int>())
                        .Select(GetProductSimple)
                        .Where(p => p != null)
                        .ToList()
                };
            }

            // Media rows with a null or empty path are dropped. The rest are ordered by ascending
            // priority, and each path is prefixed with the base URL inside the projection.
            var mediaList = await _dbContext.KioskMedia.AsNoTracking()
                .Where(t => !string.IsNullOrEmpty(t.Path)).OrderBy(t => t.Priority)
                .Select(t => new KioskMediaDto
                {
                    Id = t.Id,
                    Duration = t.Duration,
                    Hash = t.Hash,
                    MediaType = t.MediaType,
                    Path = baseUrl + t.Path,
                    Priority = t.Priority
                }).ToListAsync();

            var kioskSetting = new KioskSettingDto
            {
                KioskUISetting = KioskController.Map(kioskUISetting, baseUrl),
                PackageSetting = new KioskPackageSettingDto
                {
                    MinimumOrderAmount = kioskProductPackageSetting.MinimumOrderAmount,
                    ProductPackageId = productPackage?.Id,
                    ProductPackage = productPackage,
                    AutoAddOnePackageProductsIdList = productsIdList,
                    AutoAddOnePackageProductsList = productsIdList.Select(GetProductDull).ToList()
                },
                MediaList = mediaList,
                KisokSuggestionProducts = kisokSuggestionProducts.Select(Map).ToList(),
                IsTestPayment = _kioskOption.TestPayment,
            };

            return Ok(kioskSetting);
        }

        [HttpGet("menu")]
        public Task<KioskMenu> GetMenu()
        {
            // The menu comes from the provider as is; the controller adds nothing to it.
            return _kioskMenuProvider.GetKioskMenu();
        }

        [HttpGet("printer-setting")]
        public async Task<PrinterSettingGetDto> GetPrinterSetting()
        {
            var url = GetBaseUrl();

            // Takes the first settings row whose order type is OrderNotPayed. The query has no
            // ordering, so with several matches it does not fix which row is returned, and with
            // none the result is null.
            var entityFirstOrDefaultAsync = await _dbContext.PrinterSettings
                .Where(x => x.OrderType == OrderType.OrderNotPayed)
                .Select(
                    f => new PrinterSettingGetDto
                    {
                        FooterFontSize = f.FooterFontSize,
                        FooterFontWeight = f.FooterFontWeight,
                        FooterText = f.FooterText,
                        HeaderFontSize = f.HeaderFontSize,
                        HeaderFontWeight = f.HeaderFontWeight,
                        HeaderPhoneNumberFontWeight = f.HeaderPhoneNumberFontWeight,
                        HeaderPhoneNumberTextFontSize = f.HeaderPhoneNumberTextFontSize,
                        HeaderText = f.HeaderText,
                        LogoBottomHeigth = f.LogoBottomHeigth,
                        LogoBottomWidth = f.LogoBottomWidth,
                        LogoPathBottom = !string.IsNullOrWhiteSpace(f.LogoPathBottom) ? url + f.LogoPathBottom : null,
                        LogoPathTop = !string.IsNullOrWhiteSpace(f.LogoPathTop) ? url + f.LogoPathTop : null,
                        LogoTopHeigth = f.LogoTopHeigth,
                        LogoTopWidth = f.LogoTopWidth,
                        OrderNumberFontSize = f.OrderNumberFontSize,
                        OrderNumberFontWeight = f.OrderNumberFontWeight,
                        ShowDebtInfo = f.ShowDebtInfo,
                        ShowLogoBottom = f.ShowLogoBottom,
                        ShowLogoTop = f.ShowLogoTop,
                        ShowOrderNumber = f.ShowOrderNumber,
                        ShowPaymentsType = f.ShowPaymentsType,
                        ShowPhoneNumberInsteadOfOrderNumber = f.ShowPhoneNumberInsteadOfOrderNumber,
                        ShowServicePercentage = f.ShowServicePercentage,
                        ShowServicePercentageTitle = f.ShowServicePercentageTitle,
                        ShowWorkerCreatedName = f.ShowWorkerCreatedName,
                        SplitTakeAwayAndTableOrder = f.SplitTakeAwayAndTableOrder,
                        DisplayCashierName = f.DisplayCashierName,
                        TotalsFontWeight = f.TotalsFontWeight,
                        TotalsFontSize = f.TotalsFontSize,
                        ItemsFontWeight = f.ItemsFontWeight,
                        ItemsFontSize = f.ItemsFontSize
                    }).FirstOrDefaultAsync();

            return entityFirstOrDefaultAsync;
        }

        [HttpPost("order")]
        public async Task<IActionResult> CreateOrder(KioskOrderDto kioskOrderDto)
        {
            // Creating and paying happen in one service call; the controller only maps the outcome
            // to a status code.
            var result = await _kioskPaymentService.CreateAndPayAsync(kioskOrderDto);

            if (!result.IsSuccess)
            {
                // On failure the error code and message are logged, and the same result object is
                // returned as the 400 body so the client sees them too.
                _logger.LogError("Kiosk order not payed {ErrorCode} {Message}", result.ErrorCode, result.Message);

                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpGet("order/{idempotencyId}")]
        public Task<KioskOrderStatusResponse> GetOrderStatus(string idempotencyId)
        {
            // The idempotency id from the route is handed over unchanged, with no validation here.
            return _kioskPaymentService.GetStatusAsync(idempotencyId);
        }

        private string GetBaseUrl()
        {
            // Built from the scheme, "://", and the host, including any port. No path base is
            // included, and callers append stored paths directly with no separator inserted.
            return $"{Request.Scheme}://{Request.Host}";
        }

        /// <summary>
        /// Copies the colors, sizes, title and inactivity period one to one. The only
        /// transformation is on the header and modal logo paths: each becomes absolute, or null
        /// when blank or whitespace.
        /// </summary>
        private static KioskUISettingDto Map(KioskUISetting f, string baseUrl)
        {
            return new KioskUISettingDto
            {
                CategorySelectedColor = f.CategorySelectedColor,
                ConfirmButtonBackgroundColor = f.ConfirmButtonBackgroundColor,
                FooterBackgroundColor = f.FooterBackgroundColor,
                ConfirmButtonForegroundColor = f.ConfirmButtonForegroundColor,
                FooterForegroundColor = f.FooterForegroundColor,
                ModalImageLogo = string.IsNullOrWhiteSpace(f.ModalImageLogo)
                    ? null
                    : baseUrl + f.ModalImageLogo,
                ModalImageLogoHash = f.ModalImageLogoHash,
                ModalImageLogoHeight = f.ModalImageLogoHeight,
                ModalImageLogoWidth = f.ModalImageLogoWidth,
                NumericUpDownBackgroundColor = f.NumericUpDownBackgroundColor,
                NumericUpDownForegroundColor = f.NumericUpDownForegroundColor,
                RejectButtonBackgroundColor = f.RejectButtonBackgroundColor,
                RejectButtonForegroundColor = f.RejectButtonForegroundColor,
                HeaderImageHorizontalAlignment = f.HeaderImageHorizontalAlignment,
                HeaderImageLogo = string.IsNullOrWhiteSpace(f.HeaderImageLogo)
                    ? null
                    : baseUrl + f.HeaderImageLogo,
                HeaderImageLogoHash = f.HeaderImageLogoHash,
                HeaderImageLogoHeight = f.HeaderImageLogoHeight,
                HeaderImageLogoWidth = f.HeaderImageLogoWidth,
                CartListBoxLineColor = f.CartListBoxLineColor,
                RoundedMinusButtonForegroundColor = f.RoundedMinusButtonForegroundColor,
                RoundedMinusButtonBackgroundColor = f.RoundedMinusButtonBackgroundColor,
                RoundedPlusButtonForegroundColor = f.RoundedPlusButtonForegroundColor,
                RoundedPlusButtonBackgroundColor = f.RoundedPlusButtonBackgroundColor,
                HeaderTitle = f.HeaderTitle,
                InactivityPeriodInSeconds = f.InactivityPeriodInSeconds,
                PriceForegroundColor = f.PriceForegroundColor
            };
        }
    }
}
