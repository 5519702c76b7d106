/*
 * Builds the kiosk menu by joining the cloud menu with local product rows, and looks up kiosk
 * products by id. RefreshAsync pulls the menu through the synchronization client into the shared
 * KioskMenuStore and keeps the last stored copy when the call fails or returns null; GetKioskMenu
 * and GetProducts both read through it. GetMenuProducts matches menu items to non-deleted local
 * products by SyncId, and MapModifierGroups drops items whose modifier groups cannot be filled.
 * Category images are downloaded under a lock shared by all instances, and image paths get the
 * current request's scheme and host as a prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.Kiosk;

public class KioskMenuProvider
{
    /// <summary>
    /// Passed both to the downloader and to DeleteUnusedFiles, so both calls work on the same
    /// folder.
    /// </summary>
    private const string CategoryImageFolder = "categories";

    /// <summary>
    /// Static with a single permit, so across all instances only one GetCategoryImages pass at a
    /// time downloads into the category folder and prunes it.
    /// </summary>
    private static readonly SemaphoreSlim _categoryImageLock = new(1, 1);
    
    private readonly TelviDorDbContext _dbContext;
    private readonly ISynchronizationApiClient _synchronizationApiClient;
    private readonly KioskMenuStore _kioskMenuStore;
    private readonly KioskImageDownloader _kioskImageDownloader;
    private readonly IKioskMediaService _kioskMediaService;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ILogger<KioskMenuProvider> _logger;

    public KioskMenuProvider(
        TelviDorDbContext dbContext,
        ISynchronizationApiClient synchronizationApiClient,
        KioskMenuStore kioskMenuStore,
        KioskImageDownloader kioskImageDownloader,
        IKioskMediaService kioskMediaService,
        IHttpContextAccessor httpContextAccessor,
        ILogger<KioskMenuProvider> logger)
    {
        _dbContext = dbContext;
        _synchronizationApiClient = synchronizationApiClient;
        _kioskMenuStore = kioskMenuStore;
        _kioskImageDownloader = kioskImageDownloader;
        _kioskMediaService = kioskMediaService;
        _httpContextAccessor = httpContextAccessor;
        _logger = logger;
    }

    /// <summary>
    /// Exceptions are logged and swallowed, so callers get the previously stored menu, which can be
    /// stale or null if no load has ever succeeded.
    /// </summary>
    public async Task<KioskMenuSyncDto> RefreshAsync()
    {
        try
        {
            var menu = await _synchronizationApiClient.GetKioskMenu();
            if (menu != null)
            {
                // Only a non-null response replaces the stored menu, so an empty reply does not
                // wipe the last good copy.
                _kioskMenuStore.Menu = menu;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load kiosk menu from cloud");
        }

        return _kioskMenuStore.Menu;
    }

    /// <summary>
    /// Calls the cloud on every request through RefreshAsync; with no menu at all it returns an
    /// empty menu instead of failing.
    /// </summary>
    public async Task<KioskMenu> GetKioskMenu()
    {
        var menu = await RefreshAsync();
        if (menu == null)
        {
            return new KioskMenu("", new List<ProductKioskDto>(), new List<ProductCategoryKioskDto>());
        }

        // The product set as the package bag is excluded from the listed products below.
        var packageProductId = await _dbContext.KioskProductPackageSetting.Select(t => t.ProductBagId)
            .FirstOrDefaultAsync();
        
        // Numeric category ids are 1-based positions in cloud order, and a repeated GuidId keeps
        // its first position: categories A, B, A give A = 1 and B = 2.
        var categoryIds = (menu.Categories ?? new List<KioskMenuCategorySyncDto>())
            .Select((category, index) => new { category.GuidId, Id = index + 1 })
            .GroupBy(t => t.GuidId)
            .ToDictionary(t => t.Key, t => t.First().Id);

        var menuProducts = await GetMenuProducts(menu);
        // Products whose category is not in the menu are dropped. The shared ProductKioskDto
        // objects get their ProductCategoryId overwritten with the numeric id from above.
        var products = menuProducts
            .Where(t => t.Id != packageProductId)
            .Where(t => categoryIds.ContainsKey(t.CategoryGuidId))
            .Select(t =>
            {
                t.Product.ProductCategoryId = categoryIds[t.CategoryGuidId];
                return t.Product;
            })
            .OrderBy(t => t.Priority)
            .ToList();

        // Keeps only categories with at least one product left after filtering, and collapses
        // duplicate GuidIds to the first entry.
        var menuCategories = (menu.Categories ?? new List<KioskMenuCategorySyncDto>())
            .Where(t => categoryIds.TryGetValue(t.GuidId, out var _) && products.Any(p => p.ProductCategoryId == categoryIds[t.GuidId]))
            .GroupBy(t => t.GuidId)
            .Select(t => t.First())
            .ToList();
        // Images are fetched only for categories that will be shown.
        var categoryImages = await GetCategoryImages(menuCategories);

        var baseUrl = GetBaseUrl();
        var categories = menuCategories
            .Select(t => new ProductCategoryKioskDto
            {
                Id = categoryIds[t.GuidId],
                Priority = t.Priority,
                TitleRu = t.TitleRu,
                TitleUz = t.TitleUz ?? t.TitleRu,
                TitleEn = t.TitleEn ?? t.TitleRu,
                Image = categoryImages.TryGetValue(t.GuidId, out var image) ? baseUrl + image : null
            })
            .OrderBy(t => t.Priority)
            .ToList();

        return new KioskMenu("", products, categories);
    }

    /// <summary>
    /// Resolves each distinct id to a DTO and prefers menu entries, which carry prices and
    /// modifiers. Ids missing from the menu fall back to plain database rows. The cloud is called
    /// only when nothing is stored yet.
    /// </summary>
    public async Task<Dictionary<int, ProductKioskDto>> GetProducts(IEnumerable<int> productIds)
    {
        var ids = productIds.Distinct().ToList();

        var menu = _kioskMenuStore.Menu ?? await RefreshAsync();
        var cached = await GetMenuProducts(menu);
        // Ordering by a bool puts false first, and OrderBy is stable, so an entry without modifier
        // groups wins. If id 7 appears twice, once with groups and once without, the entry without
        // groups is returned.
        var result = cached
            .Where(t => ids.Contains(t.Id))
            .OrderBy(t => t.Product.ModifierGroups.Count > 0)
            .GroupBy(t => t.Id)
            .ToDictionary(t => t.Key, t => t.First().Product);

        // Ids are missing here when they are not in the menu or were filtered out by
        // GetMenuProducts.
        var missingIds = ids.Where(t => !result.ContainsKey(t)).ToList();
        if (missingIds.Count == 0)
        {
            return result;
        }

        var baseUrl = GetBaseUrl();
        // Fallback entries copy the single Title into all three languages and carry no modifier
        // groups, category or menu item id.
        var fromDb = await _dbContext.Products
            .Where(t => missingIds.Contains(t.Id))
            .Select(t => new
            {
                t.Id,
                t.Title,
                t.Price,
                t.Priority,
                t.Measure,
                t.MeasureUnit,
                Photo = t.ProductPhotos.Select(p => p.PhotoPath).FirstOrDefault()
            })
            .ToListAsync();

        foreach (var item in fromDb)
        {
            result[item.Id] = new ProductKioskDto
            {
                Id = item.Id,
                TitleRu = item.Title,
                TitleUz = item.Title,
                TitleEn = item.Title,
                Price = item.Price,
                Priority = item.Priority,
                Image = string.IsNullOrWhiteSpace(item.Photo) ? null : baseUrl + item.Photo,
                Measure = item.Measure,
                MeasureUnit = (int)item.MeasureUnit
            };
        }

        return result;
    }

    /// <summary>
    /// Returns one tuple per usable menu item in menu order, so the same local Id can appear more
    /// than once.
    /// </summary>
    private async Task<List<(int Id, string CategoryGuidId, ProductKioskDto Product)>> GetMenuProducts(KioskMenuSyncDto menu)
    {
        var menuProducts = menu?.Products ?? new List<KioskMenuProductSyncDto>();
        if (menuProducts.Count == 0)
        {
            return new List<(int Id, string CategoryGuidId, ProductKioskDto Product)>();
        }

        // Collects the SyncIds of the items and of every modifier's product, so a single query
        // loads both.
        var syncIds = menuProducts
            .Select(t => t.SyncId)
            .Concat(menuProducts.SelectMany(t => t.ModifierGroups ?? Enumerable.Empty<KioskMenuModifierGroupSyncDto>())
                .SelectMany(t => t.Modifiers ?? Enumerable.Empty<KioskMenuModifierSyncDto>())
                .Select(t => t.ProductSyncId))
            .Distinct()
            .ToList();

        // Rows without a SyncId or marked deleted never match. The photo is the first photo path,
        // if any.
        var localProducts = await _dbContext.Products
            .Where(t => t.SyncId.HasValue && syncIds.Contains(t.SyncId.Value))
            .Where(t => !t.IsDeleted)
            .Select(t => new LocalProduct
            {
                Id = t.Id,
                SyncId = t.SyncId!.Value,
                InSale = t.InSale,
                Measure = t.Measure,
                MeasureUnit = t.MeasureUnit,
                Photo = t.ProductPhotos.Select(p => p.PhotoPath).FirstOrDefault()
            })
            .ToListAsync();

        // If several local rows share a SyncId, the first one returned is used.
        var localBySyncId = localProducts
            .GroupBy(t => t.SyncId)
            .ToDictionary(t => t.Key, t => t.First());

        var baseUrl = GetBaseUrl();
        var result = new List<(int Id, string CategoryGuidId, ProductKioskDto Product)>();

        foreach (var menuProduct in menuProducts)
        {
            if (!localBySyncId.TryGetValue(menuProduct.SyncId, out var localProduct))
            {
                continue;
            }

            // Null means a group cannot be filled, so the whole item is hidden.
            var modifierGroups = MapModifierGroups(menuProduct.ModifierGroups, localBySyncId);
            if (modifierGroups == null)
            {
                continue;
            }

            // An item that is not in sale stays visible only if at least one Standard group
            // survived mapping.
            if (!localProduct.InSale && !modifierGroups.Any(t => t.Type == KioskModifierGroupType.Standard))
            {
                continue;
            }

            result.Add((
                localProduct.Id,
                menuProduct.CategoryGuidId,
                new ProductKioskDto
                {
                    Id = localProduct.Id,
                    MenuItemId = menuProduct.GuidId,
                    TitleRu = menuProduct.TitleRu,
                    TitleUz = menuProduct.TitleUz ?? menuProduct.TitleRu,
                    TitleEn = menuProduct.TitleEn ?? menuProduct.TitleRu,
                    DescriptionRu = menuProduct.DescriptionRu,
                    DescriptionUz = menuProduct.DescriptionUz,
                    DescriptionEn = menuProduct.DescriptionEn,
                    Price = menuProduct.Price,
                    Priority = menuProduct.Priority,
                    Image = string.IsNullOrWhiteSpace(localProduct.Photo) ? null : baseUrl + localProduct.Photo,
                    Measure = localProduct.Measure,
                    MeasureUnit = (int)localProduct.MeasureUnit,
                    ModifierGroups = modifierGroups
                }));
        }

        return result;
    }

    /// <summary>
    /// Walks groups and their modifiers in Priority order. It returns null to reject the whole
    /// product, and otherwise returns the groups that still have modifiers.
    /// </summary>
    private static List<KioskModifierGroupDto>? MapModifierGroups(
        IEnumerable<KioskMenuModifierGroupSyncDto> groups,
        IReadOnlyDictionary<Guid, LocalProduct> localBySyncId)
    {
        var result = new List<KioskModifierGroupDto>();

        foreach (var group in (groups ?? Enumerable.Empty<KioskMenuModifierGroupSyncDto>()).OrderBy(t => t.Priority))
        {
            var standard = group.Type == KioskModifierGroupType.Standard;
            var modifiers = new List<KioskModifierDto>();

            foreach (var modifier in (group.Modifiers ?? Enumerable.Empty<KioskMenuModifierSyncDto>()).OrderBy(t => t.Priority))
            {
                if (!localBySyncId.TryGetValue(modifier.ProductSyncId, out var product))
                {
                    // A modifier with no local product rejects the product only in a non-Standard
                    // group when that modifier has a positive MinAmount; otherwise just that
                    // modifier is dropped.
                    if (!standard && modifier.MinAmount > 0)
                    {
                        return null;
                    }

                    continue;
                }

                // Standard groups drop modifiers that are not in sale; other groups keep them
                // whatever their sale state.
                if (standard && !product.InSale)
                {
                    continue;
                }

                modifiers.Add(new KioskModifierDto
                {
                    MenuModifierId = modifier.GuidId,
                    ProductId = product.Id,
                    Price = modifier.Price,
                    Priority = modifier.Priority,
                    MinAmount = modifier.MinAmount,
                    MaxAmount = modifier.MaxAmount,
                    TitleRu = modifier.TitleRu,
                    TitleUz = modifier.TitleUz ?? modifier.TitleRu,
                    TitleEn = modifier.TitleEn ?? modifier.TitleRu
                });
            }

            // A Standard group left empty rejects the product. Another group rejects it when its
            // remaining modifiers cannot add up to its MinAmount.
            if (standard ? modifiers.Count == 0 : !CanReachMinAmount(group, modifiers))
            {
                return null;
            }

            // Reached with an empty list only for a non-Standard group whose MinAmount is not
            // positive, since an empty group with a positive minimum already returned null.
            if (modifiers.Count == 0)
            {
                continue;
            }

            result.Add(new KioskModifierGroupDto
            {
                MenuGroupId = group.GuidId,
                Type = group.Type,
                Priority = group.Priority,
                MinAmount = group.MinAmount,
                MaxAmount = group.MaxAmount,
                TitleRu = group.TitleRu,
                TitleUz = group.TitleUz ?? group.TitleRu,
                TitleEn = group.TitleEn ?? group.TitleRu,
                Modifiers = modifiers
            });
        }

        return result;
    }

    /// <summary>
    /// A MaxAmount of 0 counts as unlimited. With a group minimum of 3 and modifiers capped at 1
    /// and 1, the sum 2 falls short; adding any modifier with MaxAmount 0 makes it reachable.
    /// </summary>
    private static bool CanReachMinAmount(KioskMenuModifierGroupSyncDto group, List<KioskModifierDto> modifiers)
    {
        if (group.MinAmount <= 0)
        {
            return true;
        }

        var hasUnlimited = modifiers.Any(t => t.MaxAmount == 0);
        return hasUnlimited || modifiers.Sum(t => t.MaxAmount) >= group.MinAmount;
    }

    private async Task<Dictionary<string, string>> GetCategoryImages(
        IEnumerable<KioskMenuCategorySyncDto> categories)
    {
        var result = new Dictionary<string, string>();

        // Held across all downloads and the prune, so the folder is not changed by two passes at
        // once.
        await _categoryImageLock.WaitAsync();
        try
        {
            foreach (var category in categories.Where(t => !string.IsNullOrWhiteSpace(t.Image)))
            {
                var image = await _kioskImageDownloader.DownloadAsync(
                    category.Image!,
                    category.ImageHash,
                    CategoryImageFolder);

                if (image.HasValue)
                {
                    // Item1 is stored as the path that gets the base URL prefix, keyed by category
                    // GuidId.
                    result[category.GuidId] = image.Value.Item1;
                }
            }

            // Runs only if every download returned without throwing; an exception skips it, and
            // the partly filled result is still returned.
            _kioskMediaService.DeleteUnusedFiles(result.Values, CategoryImageFolder);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to update kiosk category images");
        }
        finally
        {
            _categoryImageLock.Release();
        }

        return result;
    }

    private string GetBaseUrl()
    {
        // Outside an HTTP request there is no context, so the prefix is empty and image paths stay
        // relative.
        var request = _httpContextAccessor.HttpContext?.Request;
        return request == null
            ? string.Empty
            : $"{request.Scheme}://{request.Host}";
    }

    /// <summary>
    /// Holds only the product columns that menu mapping needs, projected in the query so whole
    /// entities are not loaded.
    /// </summary>
    private sealed class LocalProduct
    {
        public int Id { get; set; }

        public Guid SyncId { get; set; }

        public bool InSale { get; set; }

        public decimal Measure { get; set; }

        public MeasureUnit MeasureUnit { get; set; }

        public string? Photo { get; set; }
    }
}
