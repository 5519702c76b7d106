/*
 * Serves the kiosk configuration as one snapshot and applies edits to it. The GET action reads the
 * UI setting row, the package setting row, the suggestion products and the media list. It resolves
 * product ids against the UI setting's product group and turns stored relative file paths into
 * absolute URLs built from the request's scheme and host. The PUT action copies an update DTO onto
 * those same rows and writes or deletes image files through the media service. It commits
 * everything with a single save, then pushes a rebuilt snapshot to all KioskHub clients as
 * "KioskSettingChanged". Both actions treat the UI setting and the package setting as single rows,
 * taking the first one found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using TelviDor.Shared.DTO;
using TelviDor.Infrastructure.Context;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using TelviDor.Domain.Entities;
using TelviDor.WebApi.Hubs;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services;

namespace TelviDor.WebApi.Controllers
{
    public class KioskSettingController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Used only at the end of the update, after the save, to broadcast the new snapshot.
        /// </summary>
        private readonly IHubContext<KioskHub> _kiosHubContext;
        /// <summary>
        /// Writes and removes image files; SaveImage returns a (path, hash) pair that callers store
        /// together on the entity.
        /// </summary>
        private readonly IKioskMediaService _kioskMediaService;
        public KioskSettingController(TelviDorDbContext dbContext,
                                      IHubContext<KioskHub> kiosHubContext,
                                      IKioskMediaService kioskMediaService)
        {
            _dbContext = dbContext;
            _kiosHubContext = kiosHubContext;
            _kioskMediaService = kioskMediaService;
        }

        [HttpGet]
        public async Task<IActionResult> GetKioskSetting()
        {
            var baseUrl = $"{Request.Scheme}://{Request.Host}";
            // The first UI setting row is the one used; its ProductGroupId decides which group's
            // prices and titles appear below.
            var uiSetting = await _dbContext.KioskUISetting.FirstOrDefaultAsync();
            // Only non-blank paths get the prefix, so a missing logo stays blank instead of
            // becoming the bare base URL.
            if (!string.IsNullOrWhiteSpace(uiSetting.ModalImageLogo))
            {
                // Prefixes the tracked entity in memory only; this action never calls SaveChanges,
                // so the stored path stays relative.
                uiSetting.ModalImageLogo = baseUrl + uiSetting.ModalImageLogo;
            }
            if (!string.IsNullOrWhiteSpace(uiSetting.HeaderImageLogo))
            {
                uiSetting.HeaderImageLogo = baseUrl + uiSetting.HeaderImageLogo;
            }
            // Projects the package setting row into the DTO, renaming the bag fields to package
            // fields.
            var kioskBagSetting = await _dbContext.KioskProductPackageSetting

                 .Select(f => new KioskPackageSettingDto()
                 {
                     AutoAddOnePackageProductsIdList = f.AutoAddOneBagProductsIdList,
                     MinimumOrderAmount = f.MinimumOrderAmount,
                     ProductPackageId = f.ProductBagId,

                 }).FirstOrDefaultAsync();

            // The package product is looked up inside the UI setting's product group, so it comes
            // back null when the product is not in that group.
            if (kioskBagSetting.ProductPackageId != null)
                kioskBagSetting.ProductPackage = await GetProduct(kioskBagSetting.ProductPackageId.Value, uiSetting.ProductGroupId);

            // A null id list becomes empty, so the loop below simply runs zero times and the
            // client always receives a list.
            if (kioskBagSetting.AutoAddOnePackageProductsIdList == null)
                kioskBagSetting.AutoAddOnePackageProductsIdList = new List<int>();

            kioskBagSetting.AutoAddOnePackageProductsList = new List<ProductKioskDto>();

            // One query per id. Ids not found in the group add null entries, which keeps the
            // positions aligned with the id list: ids [4, 9] with 9 outside the group give
            // [product 4, null].
            foreach (var productId in kioskBagSetting.AutoAddOnePackageProductsIdList)
            {
                var product = await GetProduct(productId, uiSetting.ProductGroupId);

                kioskBagSetting.AutoAddOnePackageProductsList.Add(product);
            }


            // Not executed here; the query is composed into the suggestion projection below as a
            // per-row subquery.
            var groupItemQuery = _dbContext.ProductGroupItems.Where(t => t.ProductGroupId == uiSetting.ProductGroupId);

            // Each suggestion's Product is the group item whose ProductId matches, so its price
            // and titles come from the group, not from the base product. It is null when the
            // product is outside the group. Image is the first photo's path with the base URL in
            // front.
            var suggestionProducts = await _dbContext.KioskSuggestionProducts.Select(f => new KisokSuggestionProductDto()
            {
                IsActive = f.IsActive,
                ProductId = f.ProductId,
                SuggestionProductsIdList = f.SuggestionProductsIdList,
                Id = f.Id,
                Product = groupItemQuery.Select(t => new ProductKioskDto()
                {
                    DescriptionEn = t.DescriptionEn,
                    DescriptionRu = t.DescriptionRu,
                    DescriptionUz = t.DescriptionUz,
                    Id = t.ProductId,
                    Price = t.Price,
                    Priority = t.Product.Priority,
                    TitleRu = t.TitleRu,
                    TitleEn = t.TitleEn,
                    TitleUz = t.TitleUz,
                    ProductCategoryId = t.Product.ProductCategoryId,
                    Image = (t.Product.ProductPhotos.Any() ? baseUrl + t.Product.ProductPhotos.First().PhotoPath : null)
                }).FirstOrDefault(t => t.Id == f.ProductId)
            }).ToListAsync();

            // Suggested products are read from the Products table rather than the group, so only
            // Id, Price and Title are filled, with Title placed in TitleRu. This runs one query
            // per suggestion row.
            foreach (var suggestionProductDto in suggestionProducts)
            {
                suggestionProductDto.SuggestionProductsList = await _dbContext.Products.Where(t => suggestionProductDto.SuggestionProductsIdList.Any(z => z == t.Id))
                                                                    .Select(t => new ProductKioskDto()
                                                                    {
                                                                        Id = t.Id,
                                                                        TitleRu = t.Title,
                                                                        Price = t.Price
                                                                    }).ToListAsync();
            }

            // Media with a null or empty Path are left out, and every returned Path is absolute.
            var mediaList = await _dbContext.KioskMedia.Where(t => !string.IsNullOrEmpty(t.Path)).Select(t => new KioskMediaDto()
            {
                Duration = t.Duration,
                Hash = t.Hash,
                Id = t.Id,
                MediaType = t.MediaType,
                Path = baseUrl + t.Path,
                Priority = t.Priority,
            }).ToListAsync();


            // Mapped after the prefixing above, so both logo fields in the DTO are already
            // absolute URLs.
            var kioskUISetting = Map(uiSetting);


            var kioskSettingDto = new KioskSettingDto()
            {
                PackageSetting = kioskBagSetting,
                KioskUISetting = kioskUISetting,
                MediaList = mediaList,
                KisokSuggestionProducts = suggestionProducts,
            };

            return Ok(kioskSettingDto);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateKioskSetting(UpdateKioskSettingDto updateKioskSettingDto)
        {
            var baseUrl = $"{Request.Scheme}://{Request.Host}";

            // FirstAsync throws when no UI setting row exists, where GET uses FirstOrDefaultAsync.
            var kioskSetting = await _dbContext.KioskUISetting.FirstAsync();

            // Copies the plain UI fields first; the image fields are driven by the changed flags
            // handled next.
            SetUISetting(kioskSetting, updateKioskSettingDto.KioskUISetting);


            // The old header file is deleted whenever the image is flagged as changed. If the flag
            // is set but no new image is sent, the logo is cleared on disk and the stored path is
            // cleared too.
            if (updateKioskSettingDto.KioskUISetting.HeaderImageChanged)
            {
                // Deletes the currently stored file before SaveImage runs, because after the
                // assignment below the property holds the new path.
                _kioskMediaService.DeleteImages(new[] { kioskSetting.HeaderImageLogo });

                if (updateKioskSettingDto.KioskUISetting.HeaderImage != null)
                {
                    (kioskSetting.HeaderImageLogo, kioskSetting.HeaderImageLogoHash) = _kioskMediaService
                        .SaveImage(updateKioskSettingDto.KioskUISetting.HeaderImage, updateKioskSettingDto.KioskUISetting.HeaderImageFormat);
                }
                else
                {
                    kioskSetting.HeaderImageLogo = null;
                }
            }

            if (updateKioskSettingDto.KioskUISetting.ModalImageChanged)
            {
                // Same sequence as the header: the old file is removed first, then replaced or
                // cleared.
                _kioskMediaService.DeleteImages(new[] { kioskSetting.ModalImageLogo });

                if (updateKioskSettingDto.KioskUISetting.ModalImage != null)
                {
                    (kioskSetting.ModalImageLogo, kioskSetting.ModalImageLogoHash) = _kioskMediaService.SaveImage(updateKioskSettingDto.KioskUISetting.ModalImage, updateKioskSettingDto.KioskUISetting.ModalImageFormat);
                }
                else
                {
                    kioskSetting.ModalImageLogo = null;
                }
            }

            // Existing rows (positive id) flagged as deleted are removed; FirstAsync throws if an
            // id has no row.
            foreach (var item in updateKioskSettingDto.SuggestionProducts.Where(t => t.Id > 0 && t.IsDeleted))
            {
                var suggestionDeleteEntity = await _dbContext.KioskSuggestionProducts.FirstAsync(t => t.Id == item.Id);

                _dbContext.Remove(suggestionDeleteEntity);
            }

            // Only new rows (id 0) that are not flagged deleted are inserted, so an item added and
            // deleted in the same edit is dropped.
            foreach (var item in updateKioskSettingDto.SuggestionProducts.Where(t => t.Id == 0 && !t.IsDeleted))
            {
                _dbContext.KioskSuggestionProducts.Add(new KioskSuggestionProduct()
                {
                    IsActive = item.IsActive,
                    ProductId = item.ProductId,
                    SuggestionProductsIdList = item.SuggestionProductsIdList,
                });
            }

            // This pass updates every existing id, including rows already marked for removal
            // above. It copies IsActive, ProductId and the id list.
            foreach (var item in updateKioskSettingDto.SuggestionProducts.Where(t => t.Id > 0))
            {
                var suggestionEntity = await _dbContext.KioskSuggestionProducts.FirstAsync(t => t.Id == item.Id);

                suggestionEntity.IsActive = item.IsActive;

                suggestionEntity.ProductId = item.ProductId;

                suggestionEntity.SuggestionProductsIdList = item.SuggestionProductsIdList;
            }


            // Every id in this list must exist, or FirstAsync throws and nothing is saved.
            foreach (var item in updateKioskSettingDto.DeletedMediaIdList)
            {
                var mediaEntity = await _dbContext.KioskMedia.FirstAsync(t => t.Id == item);

                _dbContext.KioskMedia.Remove(mediaEntity);
            }

            // A new media item (id 0) is created only when it is flagged changed and carries data;
            // new items without data are skipped. Created items are always typed as Image.
            foreach (var item in updateKioskSettingDto.MediaList.Where(t => t.Id == 0).Where(item => item.IsImageChanged && item.Media != null))
            {
                (string Path, string Hash) = _kioskMediaService.SaveImage(item.Media, item.Format);

                var mediaEntity = new KioskMedia()
                {
                    Path = Path,
                    Hash = Hash,
                    MediaType = TelviDor.Domain.Enumerations.KioskMediaType.Image,
                    Duration = item.Duration,
                    Priority = item.Priority
                };

                _dbContext.KioskMedia.Add(mediaEntity);
            }


            // Existing media always take Duration and Priority from the request, while the file is
            // replaced only when flagged changed and data is present.
            foreach (var item in updateKioskSettingDto.MediaList.Where(t => t.Id > 0))
            {
                var mediaEntity = await _dbContext.KioskMedia.FirstAsync(t => t.Id == item.Id);

                if (item.IsImageChanged && item.Media != null)
                {
                    // The old file goes first, then the new path and hash overwrite the entity
                    // fields.
                    _kioskMediaService.DeleteImages(new[] { mediaEntity.Path });

                    (string Path, string Hash) = _kioskMediaService.SaveImage(item.Media, item.Format);

                    mediaEntity.Path = Path;
                    mediaEntity.Hash = Hash;
                }

                mediaEntity.Duration = item.Duration;
                mediaEntity.Priority = item.Priority;
            }

            // The package row is overwritten field by field from the request, including the
            // auto-add id list as sent.
            var kioskBagSetting = await _dbContext.KioskProductPackageSetting.FirstAsync();

            kioskBagSetting.MinimumOrderAmount = updateKioskSettingDto.KioskPackgeSetting.MinimumOrderAmount;
            kioskBagSetting.ProductBagId = updateKioskSettingDto.KioskPackgeSetting.ProductPackageId;
            kioskBagSetting.AutoAddOneBagProductsIdList = updateKioskSettingDto.KioskPackgeSetting.AutoAddOnePackageProductsIdList;

            // One SaveChanges commits all removals, inserts and edits above together. The file
            // writes and deletions have already happened by this point.
            await _dbContext.SaveChangesAsync();

            // Prefixed only after the save, so the stored paths stay relative; no later save runs
            // in this action.
            kioskSetting.HeaderImageLogo = baseUrl + kioskSetting.HeaderImageLogo;
            kioskSetting.ModalImageLogo = baseUrl + kioskSetting.ModalImageLogo;

            // Read back after the save, so newly inserted media appear with their
            // database-assigned ids.
            var mediaList = await _dbContext.KioskMedia.Where(t => !string.IsNullOrEmpty(t.Path)).Select(t => new KioskMediaDto()
            {
                Duration = t.Duration,
                Hash = t.Hash,
                Id = t.Id,
                MediaType = t.MediaType,
                Path = baseUrl + t.Path,
                Priority = t.Priority
            }).ToListAsync();

            // This snapshot is lighter than the GET result. AutoAddOnePackageProductsList is empty
            // and ProductPackage is unset. Suggestions come from the request itself, filtered to
            // active and not deleted, so new ones keep Id 0 and carry the Product object the
            // client sent.
            var kioskSettingDto = new KioskSettingDto()
            {
                PackageSetting = new KioskPackageSettingDto()
                {
                    ProductPackageId = kioskBagSetting.ProductBagId,
                    MinimumOrderAmount = kioskBagSetting.MinimumOrderAmount,
                    AutoAddOnePackageProductsIdList = kioskBagSetting.AutoAddOneBagProductsIdList,
                    AutoAddOnePackageProductsList = Enumerable.Empty<ProductKioskDto>().ToList()
                },
                KioskUISetting = Map(kioskSetting),
                MediaList = mediaList,
                KisokSuggestionProducts = updateKioskSettingDto.SuggestionProducts.Where(t => t.IsActive && !t.IsDeleted).Select(x => new KisokSuggestionProductDto()
                {
                    Id = x.Id,
                    ProductId = x.ProductId,
                    Product = x.Product,
                    SuggestionProductsIdList = x.SuggestionProductsIdList,
                    IsActive = true,

                })
            };

            // Sent to every connected hub client, not just the caller; the HTTP response itself
            // carries only Result.Success.
            await _kiosHubContext.Clients.All.SendAsync("KioskSettingChanged", kioskSettingDto);

            return Ok(Result.Success);
        }

        /// <summary>
        /// Copies every non-image UI field, including ProductGroupId, which changes which group GET
        /// uses for prices, titles and product lookups. Logos and hashes are handled by the caller.
        /// </summary>
        private void SetUISetting(KioskUISetting kioskSetting, KioskUISettingUpdateDto kioskUISettingUpdateDto)
        {
            kioskSetting.CategorySelectedColor = kioskUISettingUpdateDto.CategorySelectedColor;
            kioskSetting.NumericUpDownBackgroundColor = kioskUISettingUpdateDto.NumericUpDownBackgroundColor;
            kioskSetting.NumericUpDownForegroundColor = kioskUISettingUpdateDto.NumericUpDownForegroundColor;
            kioskSetting.ConfirmButtonBackgroundColor = kioskUISettingUpdateDto.ConfirmButtonBackgroundColor;
            kioskSetting.ConfirmButtonForegroundColor = kioskUISettingUpdateDto.ConfirmButtonForegroundColor;
            kioskSetting.RejectButtonBackgroundColor = kioskUISettingUpdateDto.RejectButtonBackgroundColor;
            kioskSetting.RejectButtonForegroundColor = kioskUISettingUpdateDto.RejectButtonForegroundColor;
            kioskSetting.FooterBackgroundColor = kioskUISettingUpdateDto.FooterBackgroundColor;
            kioskSetting.FooterForegroundColor = kioskUISettingUpdateDto.FooterForegroundColor;
            kioskSetting.ModalImageLogoHeight = kioskUISettingUpdateDto.ModalImageLogoHeight;
            kioskSetting.ModalImageLogoWidth = kioskUISettingUpdateDto.ModalImageLogoWidth;
            kioskSetting.HeaderImageLogoHeight = kioskUISettingUpdateDto.HeaderImageLogoHeight;
            kioskSetting.HeaderImageLogoWidth = kioskUISettingUpdateDto.HeaderImageLogoWidth;
            kioskSetting.HeaderImageHorizontalAlignment = kioskUISettingUpdateDto.HeaderImageHorizontalAlignment;
            kioskSetting.HeaderTitle = kioskUISettingUpdateDto.HeaderTitle;
            kioskSetting.PriceForegroundColor = kioskUISettingUpdateDto.PriceForegroundColor;
            kioskSetting.InactivityPeriodInSeconds = kioskUISettingUpdateDto.InactivityPeriodInSeconds;
            kioskSetting.RoundedPlusButtonBackgroundColor = kioskUISettingUpdateDto.RoundedPlusButtonBackgroundColor;
            kioskSetting.RoundedPlusButtonForegroundColor = kioskUISettingUpdateDto.RoundedPlusButtonForegroundColor;
            kioskSetting.RoundedMinusButtonBackgroundColor = kioskUISettingUpdateDto.RoundedMinusButtonBackgroundColor;
            kioskSetting.RoundedMinusButtonForegroundColor = kioskUISettingUpdateDto.RoundedMinusButtonForegroundColor;
            kioskSetting.CartListBoxLineColor = kioskUISettingUpdateDto.CartListBoxLineColor;
            kioskSetting.ProductGroupId = kioskUISettingUpdateDto.ProductGroupId;
        }
        /// <summary>
        /// Copies values unchanged and adds no base URL, so callers must prefix logo paths before
        /// mapping if they want absolute URLs.
        /// </summary>
        private KioskUISettingDto Map(KioskUISetting f)
        {
            return new KioskUISettingDto()
            {
                CategorySelectedColor = f.CategorySelectedColor,
                ConfirmButtonBackgroundColor = f.ConfirmButtonBackgroundColor,
                FooterBackgroundColor = f.FooterBackgroundColor,
                ConfirmButtonForegroundColor = f.ConfirmButtonForegroundColor,
                FooterForegroundColor = f.FooterForegroundColor,
                ModalImageLogo = f.ModalImageLogo,
                ModalImageLogoHash = f.ModalImageLogoHash,
                ModalImageLogoHeight = f.ModalImageLogoHeight,
                ModalImageLogoWidth = f.ModalImageLogoWidth,
                NumericUpDownBackgroundColor = f.NumericUpDownBackgroundColor,
                NumericUpDownForegroundColor = f.NumericUpDownForegroundColor,
                RejectButtonBackgroundColor = f.RejectButtonBackgroundColor,
                RejectButtonForegroundColor = f.RejectButtonForegroundColor,
                HeaderImageHorizontalAlignment = f.HeaderImageHorizontalAlignment,
                HeaderImageLogo = f.HeaderImageLogo,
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
                PriceForegroundColor = f.PriceForegroundColor,
                ProductGroupId = f.ProductGroupId,
            };
        }

        /// <summary>
        /// Loads the group item with its product and photos in a single query. A match needs both
        /// the group id and the product id, and the result is null when the product is not in that
        /// group. Titles, descriptions and price come from the group item; Priority, category and
        /// photo come from the product.
        /// </summary>
        private async Task<ProductKioskDto> GetProduct(int productId, int? productGroupId)
        {
            // Recomputed on each call from the current request, so it matches the base URL used by
            // the calling action.
            var baseUrl = $"{Request.Scheme}://{Request.Host}";
            var target = await _dbContext.ProductGroupItems.Include(t => t.Product).ThenInclude(t => t.ProductPhotos)
                                                .FirstOrDefaultAsync(t => t.ProductGroupId == productGroupId && t.ProductId == productId);
            if (target != null)
            {
                return new ProductKioskDto()
                {
                    Id = target.ProductId,
                    Price = target.Price,
                    DescriptionRu = target.DescriptionRu,
                    TitleRu = target.TitleRu,
                    DescriptionEn = target.DescriptionEn,
                    DescriptionUz = target.DescriptionUz,
                    Priority = target.Product.Priority,
                    ProductCategoryId = target.Product.ProductCategoryId,
                    Image = target.Product.ProductPhotos.Any() ? baseUrl + target.Product.ProductPhotos.First().PhotoPath : null,
                    TitleEn = target.TitleEn,
                    TitleUz = target.TitleUz,
                };
            }

            return null;
        }
    }
}
