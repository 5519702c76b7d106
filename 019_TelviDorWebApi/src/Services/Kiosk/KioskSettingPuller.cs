/*
 * Pulls kiosk settings from the synchronization API and mirrors them into the local database,
 * downloading any images they reference. PullAsync holds a process-wide lock and resolves every
 * remote product sync id to a local product id once. It then updates the single-row UI and package
 * settings, replaces all media and suggestion rows, saves everything in one call, and hands the
 * paths still in use to the media service so unused files can be deleted. Any exception is logged
 * and reported as false. Images go through GetLocalImage, which keeps the previous path and hash
 * when the downloader returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.Kiosk
{
    /// <summary>
    /// سرویس دریافت تنظیمات کیوسک از اینترنت
    /// </summary>
    public class KioskSettingPuller
    {
        /// <summary>
        /// Static, so it is shared by every instance. Overlapping pulls run one at a time even when
        /// each request gets its own puller and DbContext.
        /// </summary>
        private static readonly SemaphoreSlim _lock = new(1, 1);

        private readonly TelviDorDbContext _dbContext;
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly IKioskMediaService _kioskMediaService;
        private readonly KioskImageDownloader _kioskImageDownloader;
        private readonly ILogger<KioskSettingPuller> _logger;

        /// <summary>
        /// سازنده کلاس KioskSettingPuller
        /// </summary>
        /// <param name="dbContext">کانتکست دیتابیس</param>
        /// <param name="synchronizationApiClient">کلاینت  Api هماهنگ سازی</param>
        /// <param name="kioskMediaService">سرویس مدیریت رسانه‌های کیوسک</param>
        /// <param name="kioskImageDownloader">دانلود تصاویر کیوسک</param>
        /// <param name="logger">لاگر</param>
        public KioskSettingPuller(
            TelviDorDbContext dbContext,
            ISynchronizationApiClient synchronizationApiClient,
            IKioskMediaService kioskMediaService,
            KioskImageDownloader kioskImageDownloader,
            ILogger<KioskSettingPuller> logger)
        {
            _dbContext = dbContext;
            _synchronizationApiClient = synchronizationApiClient;
            _kioskMediaService = kioskMediaService;
            _kioskImageDownloader = kioskImageDownloader;
            _logger = logger;
        }

        /// <summary>
        /// دریافت تنظیمات کیوسک از اینترنت
        /// </summary>
        /// <returns>وصیت دریافت تنظیمات کیوسک</returns>
        public async Task<bool> PullAsync()
        {
            // Awaited outside the try so that the finally block only releases a semaphore this
            // call actually acquired.
            await _lock.WaitAsync();

            try
            {
                var remote = await _synchronizationApiClient.GetKioskSetting();
                // A missing response or a missing UI section leaves the database untouched; the
                // finally block still releases the lock.
                if (remote?.KioskUISetting == null)
                    return false;

                // Resolved before any entity is changed, so package settings and suggestions share
                // one lookup and one warning about products that are missing locally.
                var productIds = await GetLocalProductIds(remote);
                // Only the first row is used as the settings record; when there is none, a new one
                // is added and filled below.
                var uiSetting = await _dbContext.KioskUISetting.FirstOrDefaultAsync();
                if (uiSetting == null)
                {
                    uiSetting = new KioskUISetting();
                    _dbContext.KioskUISetting.Add(uiSetting);
                }

                await ApplyUISetting(uiSetting, remote.KioskUISetting);

                var packageSetting = await _dbContext.KioskProductPackageSetting.FirstOrDefaultAsync();
                if (packageSetting == null)
                {
                    packageSetting = new KioskProductPackageSetting();
                    _dbContext.KioskProductPackageSetting.Add(packageSetting);
                }

                // Synchronous because it only maps ids through the lookup; a null PackageSetting
                // resets the amount to 0 and clears the bag and the auto-add list.
                ApplyPackageSetting(packageSetting, remote.PackageSetting, productIds);

                await ReplaceMedia(remote.MediaList);
                await ReplaceSuggestions(remote.SuggestionProducts, productIds);

                // A single save commits the removals and additions made above together; an
                // exception before this point stores none of them.
                await _dbContext.SaveChangesAsync();

                // Read after saving, so the list has only the media rows just written. The logo
                // paths are added because they live on the UI setting, not in KioskMedia, and
                // either can be null.
                var usedPaths = await _dbContext.KioskMedia.Select(t => t.Path).ToListAsync();
                usedPaths.Add(uiSetting.HeaderImageLogo);
                usedPaths.Add(uiSetting.ModalImageLogo);
                _kioskMediaService.DeleteUnusedFiles(usedPaths, null);
                return true;
            }
            catch (Exception exception)
            {
                _logger.LogWarning(exception, "Failed to pull kiosk settings from cloud");
                return false;
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Gathers sync ids from the package bag, the auto-add list, each suggested product and its
        /// suggestion list, then loads the matching local products in one query. If several
        /// products share a sync id, the first one returned wins. For example, ids {A, B} with
        /// products A→5 and A→9 give {A: 5}, and B is logged as missing.
        /// </summary>
        private async Task<Dictionary<Guid, int>> GetLocalProductIds(KioskSettingSyncDto remote)
        {
            var syncIds = new HashSet<Guid>();
            if (remote.PackageSetting?.ProductPackageSyncId is { } packageSyncId)
                syncIds.Add(packageSyncId);

            // A HashSet is used so the same sync id referenced from several places is queried and
            // reported only once.
            syncIds.UnionWith(remote.PackageSetting?.AutoAddOnePackageProductSyncIds ?? new List<Guid>());
            foreach (var suggestionProduct in remote.SuggestionProducts ?? new List<KioskSuggestionProductSyncDto>())
            {
                syncIds.Add(suggestionProduct.ProductSyncId);
                syncIds.UnionWith(suggestionProduct.SuggestionProductSyncIds ?? new List<Guid>());
            }

            var result = (await _dbContext.Products
                    .Where(t => t.SyncId.HasValue && syncIds.Contains(t.SyncId.Value))
                    .Select(t => new { SyncId = t.SyncId!.Value, t.Id })
                    .ToListAsync())
                .GroupBy(t => t.SyncId)
                .ToDictionary(t => t.Key, t => t.First().Id);

            var missingSyncIds = syncIds.Where(t => !result.ContainsKey(t)).ToList();
            if (missingSyncIds.Count > 0)
                _logger.LogWarning("Kiosk setting products not found locally: {SyncIds}", string.Join(", ", missingSyncIds));

            return result;
        }

        /// <summary>
        /// Copies colours, sizes, title and timeout directly. Only the two logos go through the
        /// downloader, and each keeps its old path and hash when a download yields nothing.
        /// </summary>
        private async Task ApplyUISetting(KioskUISetting setting, KioskUISettingDto dto)
        {
            setting.CategorySelectedColor = dto.CategorySelectedColor;
            setting.NumericUpDownBackgroundColor = dto.NumericUpDownBackgroundColor;
            setting.NumericUpDownForegroundColor = dto.NumericUpDownForegroundColor;
            setting.ConfirmButtonBackgroundColor = dto.ConfirmButtonBackgroundColor;
            setting.ConfirmButtonForegroundColor = dto.ConfirmButtonForegroundColor;
            setting.RejectButtonBackgroundColor = dto.RejectButtonBackgroundColor;
            setting.RejectButtonForegroundColor = dto.RejectButtonForegroundColor;
            setting.FooterBackgroundColor = dto.FooterBackgroundColor;
            setting.FooterForegroundColor = dto.FooterForegroundColor;
            setting.CartListBoxLineColor = dto.CartListBoxLineColor;
            setting.RoundedPlusButtonBackgroundColor = dto.RoundedPlusButtonBackgroundColor;
            setting.RoundedPlusButtonForegroundColor = dto.RoundedPlusButtonForegroundColor;
            setting.RoundedMinusButtonBackgroundColor = dto.RoundedMinusButtonBackgroundColor;
            setting.RoundedMinusButtonForegroundColor = dto.RoundedMinusButtonForegroundColor;
            setting.PriceForegroundColor = dto.PriceForegroundColor;
            setting.ModalImageLogoHeight = dto.ModalImageLogoHeight;
            setting.ModalImageLogoWidth = dto.ModalImageLogoWidth;
            setting.HeaderImageLogoHeight = dto.HeaderImageLogoHeight;
            setting.HeaderImageLogoWidth = dto.HeaderImageLogoWidth;
            setting.HeaderImageHorizontalAlignment = dto.HeaderImageHorizontalAlignment;
            setting.HeaderTitle = dto.HeaderTitle;
            setting.InactivityPeriodInSeconds = dto.InactivityPeriodInSeconds;

            (setting.HeaderImageLogo, setting.HeaderImageLogoHash) = await GetLocalImage(dto.HeaderImageLogo, dto.HeaderImageLogoHash, setting.HeaderImageLogo, setting.HeaderImageLogoHash);
            (setting.ModalImageLogo, setting.ModalImageLogoHash) = await GetLocalImage(dto.ModalImageLogo, dto.ModalImageLogoHash, setting.ModalImageLogo, setting.ModalImageLogoHash);
        }

        /// <summary>
        /// A bag sync id with no local product sets ProductBagId to null instead of failing.
        /// </summary>
        private static void ApplyPackageSetting(KioskProductPackageSetting setting, KioskPackageSettingSyncDto dto, IReadOnlyDictionary<Guid, int> productIds)
        {
            setting.MinimumOrderAmount = dto?.MinimumOrderAmount ?? 0;
            setting.ProductBagId = dto?.ProductPackageSyncId is { } bagSyncId && productIds.TryGetValue(bagSyncId, out int bagId)
                ? bagId
                : null;
            setting.AutoAddOneBagProductsIdList = ToLocalIds(dto?.AutoAddOnePackageProductSyncIds, productIds);
        }

        /// <summary>
        /// The hash-to-path map is built before the old rows are removed, so a remote item whose
        /// hash matches an existing file can fall back to that file's path. For example, a current
        /// row with hash H at path x lets a remote item with hash H keep path x if its download
        /// returns null. With no match and no download, the item is skipped.
        /// </summary>
        private async Task ReplaceMedia(IEnumerable<KioskMediaSyncDto> remoteMedia)
        {
            var currentMedia = await _dbContext.KioskMedia.ToListAsync();
            var currentMediaByHash = currentMedia
                .Where(t => !string.IsNullOrWhiteSpace(t.Hash))
                .GroupBy(t => t.Hash!)
                .ToDictionary(t => t.Key, t => t.First().Path);

            // Every existing row is removed, and only the remote list, as far as it resolves to
            // local files, is added back.
            _dbContext.KioskMedia.RemoveRange(currentMedia);
            foreach (var media in remoteMedia ?? Enumerable.Empty<KioskMediaSyncDto>())
            {
                var previousPath = media.Hash != null && currentMediaByHash.TryGetValue(media.Hash, out string? path) ? path : null;
                var (localPath, localHash) = await GetLocalImage(media.Path, media.Hash, previousPath, media.Hash);
                if (localPath == null)
                    continue;

                _dbContext.KioskMedia.Add(new KioskMedia
                {
                    Path = localPath,
                    Hash = localHash,
                    Duration = media.Duration,
                    Priority = media.Priority,
                    MediaType = Enum.IsDefined(typeof(TelviDor.Domain.Enumerations.KioskMediaType), media.MediaType)
                        ? media.MediaType
                        : TelviDor.Domain.Enumerations.KioskMediaType.Picture,
                });
            }
        }

        /// <summary>
        /// All current suggestions are removed and rebuilt. Remote entries whose main product has
        /// no local match are dropped, and their suggestion lists keep only the products that do
        /// match.
        /// </summary>
        private async Task ReplaceSuggestions(IEnumerable<KioskSuggestionProductSyncDto> remoteSuggestions, IReadOnlyDictionary<Guid, int> productIds)
        {
            var currentSuggestions = await _dbContext.KioskSuggestionProducts.ToListAsync();
            _dbContext.KioskSuggestionProducts.RemoveRange(currentSuggestions);
            foreach (var suggestion in remoteSuggestions ?? Enumerable.Empty<KioskSuggestionProductSyncDto>())
            {
                if (!productIds.TryGetValue(suggestion.ProductSyncId, out int productId))
                    continue;

                _dbContext.KioskSuggestionProducts.Add(new KioskSuggestionProduct
                {
                    ProductId = productId,
                    IsActive = suggestion.IsActive,
                    SuggestionProductsIdList = ToLocalIds(suggestion.SuggestionProductSyncIds, productIds),
                });
            }
        }

        /// <summary>
        /// A blank URL returns (null, null), which clears a logo and makes ReplaceMedia skip the
        /// item. Otherwise the downloader's result is used, and when it returns null the current
        /// path and hash are returned unchanged.
        /// </summary>
        private async Task<(string? Path, string? Hash)> GetLocalImage(string? remoteUrl, string? remoteHash, string? currentPath, string? currentHash)
        {
            if (string.IsNullOrWhiteSpace(remoteUrl))
                return (null, null);

            var downloaded = await _kioskImageDownloader.DownloadAsync(remoteUrl, remoteHash, null);
            return downloaded ?? (currentPath, currentHash);
        }

        /// <summary>
        /// Unknown sync ids are dropped and duplicates collapsed, so [A, B, A] with only A→5 gives
        /// [5]. A null input gives an empty list rather than null.
        /// </summary>
        private static List<int> ToLocalIds(IEnumerable<Guid>? syncIds, IReadOnlyDictionary<Guid, int> productIds)
        {
            return syncIds?
                .Where(productIds.ContainsKey)
                .Select(t => productIds[t])
                .Distinct()
                .ToList() ?? new List<int>();
        }
    }
}
