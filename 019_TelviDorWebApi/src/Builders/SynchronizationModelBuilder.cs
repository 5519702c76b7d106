/*
 * Registers, per entity kind, a deferred async producer that loads rows flagged NeedSync from
 * SynchronizationDbContext and projects them into synchronization DTOs. Each Add method stores its
 * factory in _preparedList under a key made of entity type, HTTP method name and model shape; no
 * query runs until a stored delegate is invoked. Several Add methods register nothing when
 * IsOnline() reports true, and the self-price producer is registered only for the Standard
 * synchronization type. Because Dictionary.Add rejects duplicate keys, calling the same Add method
 * twice on one instance throws ArgumentException.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Licensing;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Services;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Builders
{
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        private const int BATCH_SIZE = 100;
        private readonly SynchronizationDbContext _dbContext;
        private readonly IFeatureService _featureService;
        private readonly IShiftQueryService _shiftService;
        private readonly IReportService _reportService;
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Maps each key to a factory rather than to data, so registering is cheap and the database
        /// work happens only when the caller awaits the delegate. Keys must be unique per instance.
        /// </summary>
        private Dictionary<SynchronizationBuilderKey, Func<Task<IEnumerable<IDto>>>> _preparedList;
        private readonly ISynchronizationBuilderV2 _synchronizationBuilderV2;
        public SynchronizationType SynchronizationType { get; }
        
        public SynchronizationModelBuilder(SynchronizationDbContext dbContext, IFeatureService featureService,
            IShiftQueryService shiftService, IReportService reportService, IApplicationStateProvider applicationStateProvider, ISynchronizationBuilderV2 synchronizationBuilderV2, IWebHostEnvironment webHostEnvironment)
        {
            _dbContext = dbContext;
            _featureService = featureService;
            _shiftService = shiftService;
            _reportService = reportService;
            _synchronizationBuilderV2 = synchronizationBuilderV2;
            _webHostEnvironment = webHostEnvironment;
            _preparedList = new Dictionary<SynchronizationBuilderKey, Func<Task<IEnumerable<IDto>>>>();
            // The synchronization type is read from the provider once, here. Later changes in the
            // provider are not seen by this builder, including the Standard check in
            // AddProductSelfPrice.
            this.SynchronizationType = applicationStateProvider.SynchronizationType;
        }

        public void AddCategories()
        {
            if (IsOnline())
            {
                return;
            }

            // Keyed as a POST of single objects. No other registration in this class uses
            // ProductCategory, so this key cannot collide.
            _preparedList.Add(new SynchronizationBuilderKey(typeof(ProductCategory), HttpMethod.Post.Method,
                SynchronizationModelType.Object), async () =>
            {
                // OrderBy on a boolean sorts false before true. Categories that have a parent
                // therefore come first and root categories (ParentCategoryId null) come last.
                // Include loads ParentCategory so that ParentCategorySyncId can be read.
                var items = await _dbContext.ProductCategories.Include(t => t.ParentCategory).OrderBy(t => t.ParentCategoryId == null).Where(x => x.NeedSync).ToListAsync();

                // Select is lazy. GetImageBytes runs each time the returned sequence is
                // enumerated, not when the delegate completes, so enumerating twice reads the
                // images twice. Forward slashes in the image path become backslashes before the
                // read, and a null, empty or whitespace Image gives null ImageBytes.
                return items?.Select(s => new CategoryDto
                {
                    Id = s.Id,
                    InSale = s.InSale,
                    IsDeleted = s.IsDeleted,
                    Title = s.Title,
                    ImageHash = s.ImageHash,
                    Priority = s.Priority,
                    ProductsPerRow = s.ProductsPerRow,
                    ParentCategoryId = s.ParentCategoryId,
                    ImageBytes = !string.IsNullOrWhiteSpace(s.Image) ? GetImageBytes(s.Image.Replace("/", "\\")) : null,
                    SyncId = s.SyncId,
                    ParentCategorySyncId = s.ParentCategory?.SyncId
                });
            });
        }

        public void AddProducts()
        {
            if (IsOnline())
            {
                return;
            }

            _preparedList.Add(new SynchronizationBuilderKey(typeof(Product), HttpMethod.Post.Method,
                SynchronizationModelType.Object), async () =>
            {
                // ProductCategory, ProductPhotos and Warehouse are included because the projection
                // below reads the category's SyncId, the first photo's path and the warehouse's
                // ArticulId.
                var items = await _dbContext.Products
                    .Include(w => w.ProductCategory)
                    .Include(x => x.ProductPhotos)
                    .Include(t => t.Warehouse)
                    .Where(x=>x.NeedSync)
                    .ToListAsync();

                // WarehouseId carries the linked warehouse's ArticulId, not the foreign key; it is
                // null when no warehouse is set. Only the first photo feeds ImageExtension and
                // ImageBytes, and a product with no photos gets null for both. Enum fields are
                // sent as their integer values.
                return items?.Select(x => new ProductDto
                {
                    Id = x.Id,
                    InSale = x.InSale,
                    IsDeleted = x.IsDeleted,
                    Price = x.Price,
                    ProductCategoryId = x.ProductCategoryId,
                    Title = x.Title,
                    UseInServicePercentage = x.UseInServicePercentage,
                    SelfPrice = x.SelfPrice,
                    Barcode = x.BarCode,
                    MeasureUnit = (int)x.MeasureUnit,
                    Measure = x.Measure,
                    Icps = x.Icps,
                    PackageCode = x.PackageCode,
                    WarehouseId = x.WarehouseId != null ? x.Warehouse.ArticulId : null,
                    ArticulId = x.ArticulId,
                    ImageExtension = x.ProductPhotos.Any() ? GetFileExtension(x.ProductPhotos.FirstOrDefault()
                        ?.PhotoPath?.Replace("/", "\\")) : null,
                    ImageBytes = x.ProductPhotos.Any() ? GetImageBytes(x.ProductPhotos.FirstOrDefault()?.PhotoPath?.Replace("/", "\\")) : null,
                    ImageHash = x.ImageHash,
                    BarCodePrinterId = x.BarCodePrinterId,
                    IsCatchWeight = x.IsCatchWeight,
                    Priority = x.Priority,
                    Description = x.Description,
                    PrintProductPropertyItem = (int)x.PrintProductPropertyItem,
                    UseLabel = x.UseLabel,
                    OwnerType = (int)x.OwnerType,
                    PackageCodeRu = x.PackageCodeRu,
                    PackageCodeUz = x.PackageCodeUz,
                    ProductCategorySyncId = x.ProductCategory.SyncId,
                    SyncId = x.SyncId,
                });
            });
        }

        public void AddProductSelfPrice()
        {
            // Returns for every other synchronization type, so self prices are registered only
            // when the type captured at construction is Standard.
            if (SynchronizationType != SynchronizationType.Standard)
            {
                return;
            }

            // Uses the same entity type and method as AddProducts but the Array model type. The
            // keys therefore differ, and both registrations can live in the dictionary together.
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Product), HttpMethod.Post.Method,
                SynchronizationModelType.Array), async () =>
            {
                // Only products with a positive ArticulId that still need syncing are sent; for
                // example, a product with ArticulId 0 is skipped even if NeedSync is true.
                var items = await _dbContext.Products
                    .Where(x => x.ArticulId > 0).Where(x=>x.NeedSync)
                    .ToListAsync();

                // ProductId is filled from the product's ArticulId, while Id keeps the local key,
                // so the receiver matches prices by articul.
                return items?.Select(x => new ProductPriceDto
                {
                    Id = x.Id,
                    ProductId = x.ArticulId,
                    SelfPrice = x.SelfPrice
                });
            });
        }

        public void AddProductGroups()
        {
            // Unlike the category and product builders, this one has no IsOnline check, so product
            // groups are registered in every mode.
            _preparedList.Add(new SynchronizationBuilderKey(typeof(Domain.Entities.ProductGroup),
                    HttpMethod.Post.Method,
                    SynchronizationModelType.Object),
                async () =>
                {
                    var items = await _dbContext.ProductGroups.Where(x=>x.NeedSync).ToListAsync();

                    return items?.Select(x => new ProductGroupDto
                    {
                        Id = x.Id,
                        IsActive = x.IsActive,
                        Title = x.Title,
                        CanBeUsedInOrder = x.CanBeUsedInOrder,
                        IsDeleted = x.IsDeleted
                    });
                });
        }

        public void AddProductGroupsItems()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(ProductGroupItem), HttpMethod.Post.Method,
                    SynchronizationModelType.Object),
                async () =>
                {
                    // Product is included because ProductId below is taken from the product's
                    // ArticulId rather than from the item's own foreign key.
                    var items = await _dbContext.ProductGroupItems
                        .Include(x => x.Product).Where(x=>x.NeedSync)
                        .ToListAsync();

                    return items?.Select(x => new ProductGroupItemDto
                    {
                        Id = x.Id,
                        ProductId = x.Product.ArticulId,
                        Price = x.Price,
                        ProductGroupId = x.ProductGroupId,
                        DescriptionEn = x.DescriptionEn,
                        DescriptionRu = x.DescriptionRu,
                        DescriptionUz =x.DescriptionUz,
                        IsActive = x.IsActive,
                        SynchronizeWithCurrentProduct = x.SynchronizeWithCurrentProduct,
                        TitleEn = x.TitleEn,
                        TitleRu = x.TitleRu,
                        TitleUz = x.TitleUz,
                        ProductCategoryGroupItemId = x.ProductCategoryGroupItemId,
                        Priority = x.Priority,
                        ForceActive = x.ForceActive
                    });
                });
        }

        public void AddProductGroupsCategoryItems()
        {
            _preparedList.Add(new SynchronizationBuilderKey(typeof(ProductCategoryGroupItem), HttpMethod.Post.Method,
                    SynchronizationModelType.Object),
                async () =>
                {
                    // Category is included so that CategoryId can carry the category's ArticulId
                    // instead of the local category key.
                    var items = await _dbContext.ProductCategoryGroupItems
                        .Include(x=>x.Category).Where(x=>x.NeedSync)
                        .ToListAsync();

                    return items?.Select(x => new ProductCategoryGroupItemDto
                    {
                        Id = x.Id,
                        TitleEn = x.TitleEn,
                        TitleRu = x.TitleRu,
                        TitleUz = x.TitleUz,
                        CategoryId = x.Category.ArticulId,
                        ProductGroupId = x.ProductGroupId,
                        Priority = x.Priority,
                        ForceActive = x.ForceActive,
                        IsActive = x.IsActive
                    });
                });
        }

        public void AddRemovedEntities()
        {
            _preparedList.Add(
                new SynchronizationBuilderKey(typeof(RemovedEntity), HttpMethod.Delete.Method,
                    SynchronizationModelType.Object),
                async () =>
                {
                    // Unlike the other producers, this one builds a concrete list eagerly. The
                    // returned sequence is therefore fixed when the delegate completes, and so are
                    // its detach side effects.
                    var items = await _dbContext.RemovedEntities.Where(x=>x.NeedSync).ToListAsync();
                    List<RemovedEntityDto> list = new();

                    foreach (var item in items)
                    {
                        // In online mode, removals of Recipe and RecipeItem are left out of the
                        // result. They are not detached, so they stay tracked by the context with
                        // NeedSync unchanged.
                        if((item.Entity == "RecipeItem" || item.Entity == "Recipe") && IsOnline())
                        {
                            continue;
                        }
                        var url = EntityToUrl.GetApiUrl(item.Entity);
                        
                        // An entity name without an API URL yields an empty string here. Such a
                        // removal is never sent.
                        if (url == string.Empty)
                        {
                            // Detaching drops the row from the change tracker, so later changes
                            // made to this instance through the context are not persisted.
                            _dbContext.Entry(item).State = EntityState.Detached;
                        }
                        else
                        {
                            // Id is the removed entity's own key and Uri is its endpoint, while
                            // ObjectId is the RemovedEntity row's key, so the caller can tie the
                            // result back to that row.
                            list.Add(new RemovedEntityDto
                            {
                                Id = item.EntityId,
                                Uri = url,
                                ObjectId = item.Id
                            });
                        }
                    }
                    return list;
                });
        }

        public void AddPaymentTransactionCategory()
        {
            // In online mode, transaction categories are not registered at all, and no key for
            // them exists in the dictionary.
            if (IsOnline())
            {
                return;
            }

            _preparedList.Add(new SynchronizationBuilderKey(typeof(PaymentTransactionCategory), HttpMethod.Post.Method,
                SynchronizationModelType.Object), async () =>
            {
                var items = await _dbContext.PaymentTransactionCategories.Where(x=>x.NeedSync)
                    .ToListAsync();

                // The category Type enum is sent as its integer value.
                return items?.Select(x => new PaymentTransactionCategoryDto
                {
                    Id = x.Id,
                    IsDeleted = x.IsDeleted,
                    IsMain = x.IsMain,
                    Title = x.Title,
                    Type = (int)x.Type
                });
            });
        }

        public void AddPaymentTransactionCategoryItem()
        {
            // Same online guard as the categories, so in online mode neither level of the
            // transaction category hierarchy is registered.
            if (IsOnline())
            {
                return;
            }

            _preparedList.Add(new SynchronizationBuilderKey(typeof(PaymentTransactionCategoryItem), HttpMethod.Post.Method,
                SynchronizationModelType.Object), async () =>
            {
                var items = await _dbContext.PaymentTransactionCategoryItems.Where(x=>x.NeedSync)
                    .ToListAsync();

                // PaymentTransactionCategoryId is the local foreign key, unlike the product group
                // builders, which translate references to ArticulId. TransactionCategoryType is
                // sent as an integer.
                return items?.Select(f => new PaymentTransactionCategoryItemDto
                {
                    Title = f.Title,
                    PaymentTransactionCategoryId = f.PaymentTransactionCategoryId,
                    Id = f.Id,
                    IsDeleted = f.IsDeleted,
                    DisplayInTheCash = f.DisplayInTheCash,
                    TransactionCategoryType = (int)f.TransactionCategoryType
                });
            });
        }
    }
}
