/*
 * Serves the HTTP endpoints that read and change products in TelviDorDbContext: listings, paging,
 * photos, combos, printer links, recipes and label data. Most writes follow the same path:
 * validate the input, change entities, call SaveChangesAsync, then send "ReloadMenu" on the common
 * hub and call the fire-and-forget synchronization sender. Create and update share
 * HandleProductMark, which fills UseLabel and the package names from `_tasnifProductValidator`,
 * and AnySamePrinterBarcodeId, which keeps BarCodePrinterId unique among non-deleted products.
 * `_applicationStateProvider.SynchronizationType` decides how far a write may go. CreateProduct is
 * refused unless it is None. UpdateProduct touches photos, combo items, group hashes, group prices
 * and recipes only when it is None.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Extensions;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models;
using TelviDor.VCR.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class ProductController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Holds the "ComboItem" entry. CreateProduct (for combos), UpdateProduct and DeleteProduct
        /// remove it after they write.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Only UpdateProduct uses this hub. It sends KioskMenuChanged when a field that product
        /// group items depend on has changed.
        /// </summary>
        private readonly IHubContext<KioskHub> _kioskHubContext;
        /// <summary>
        /// Write endpoints send "ReloadMenu" to all connected clients on this hub after their save
        /// succeeds.
        /// </summary>
        private readonly IHubContext<CommonHub> _commonHubContext;
        private readonly ILogger<ProductController> _logger;
        /// <summary>
        /// Used for ICPS lookups in HandleProductMark and UpdateRangeProduct, for checking a single
        /// mark, and for starting and reporting the background label refresh.
        /// </summary>
        private readonly ITasnifProductValidator _tasnifProductValidator;
        private readonly IRecipeService _recipeService;
        private readonly IImageService _imageService;
        /// <summary>
        /// Its SynchronizationType gates creation, the full update branch, price propagation to
        /// group items and warehouse changes. Its ApplicationState gates recipe creation.
        /// </summary>
        private readonly IApplicationStateProvider _applicationStateProvider;
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Execute is called without await after writes, so the response does not wait for
        /// synchronization to finish.
        /// </summary>
        private readonly IFireAndForgetSynchronizationSender _fireAndForgetSynchronizationSender;

        public ProductController(TelviDorDbContext dbContext,
            IMemoryCache memoryCache,
            IHubContext<KioskHub> kioskHubContext,
            IHubContext<CommonHub> commonHubContext,
            ILogger<ProductController> logger,
            ITasnifProductValidator tasnfiProductValidator,
            IRecipeService recipeService,
            IApplicationStateProvider applicationStateProvider,
            IWebHostEnvironment webHostEnvironment,
            IFireAndForgetSynchronizationSender fireAndForgetSynchronizationSender,
            IImageService imageService)
        {
            _dbContext = dbContext;
            _memoryCache = memoryCache;
            _kioskHubContext = kioskHubContext;
            _commonHubContext = commonHubContext;
            _logger = logger;
            _tasnifProductValidator = tasnfiProductValidator;
            _recipeService = recipeService;
            _applicationStateProvider = applicationStateProvider;
            _webHostEnvironment = webHostEnvironment;
            _fireAndForgetSynchronizationSender = fireAndForgetSynchronizationSender;
            _imageService = imageService;
        }

        /// <summary>
        /// Deletes database rows only, never files. It loads every ProductPhoto, builds each one's
        /// file path under WebRootPath, and marks rows whose file is missing as Deleted. One
        /// SaveChangesAsync at the end removes all of them together.
        /// </summary>
        [HttpGet("clear-empty-image")]
        public async Task ClearEmptyImages()
        {
            var productPhotos = await _dbContext.ProductPhotos.ToListAsync();

            foreach (var item in productPhotos)
            {
                var imageRelativePath = item.PhotoPath.TrimStart('/');
                // Stored photo paths are web-relative with forward slashes. The leading slash is
                // trimmed so Path.Combine does not treat the path as rooted and drop WebRootPath.
                // Slashes are then turned into the host's directory separator.
                var imageFullPath = Path.Combine(_webHostEnvironment.WebRootPath, imageRelativePath.Replace('/', Path.DirectorySeparatorChar));

                var exist = System.IO.File.Exists(imageFullPath);

                if (!exist)
                {
                    // The photos were loaded with tracking, so changing the entry state is enough.
                    // No row is removed until the save below.
                    _dbContext.Entry(item).State = EntityState.Deleted;
                }
            }

            await _dbContext.SaveChangesAsync();
        }

        [HttpGet("status")]
        public async Task<IEnumerable<ProductStatusDto>> GetProducts()
        {
            // The ProductCategory.Title navigation inside the projection is turned into a join by
            // EF, so one query returns category titles without loading entities.
            return await _dbContext.Products
            .AsNoTracking()
            .Where(x => !x.IsDeleted)
            .Select(t => new ProductStatusDto(
                t.Id,
                t.Title,
                t.ProductCategoryId,
                t.ProductCategory.Title,
                t.InSale
                ))
                .ToListAsync();
        }

        /// <summary>
        /// Builds a bare Product holding only Id and InSale for each item and flags only InSale as
        /// modified. The update therefore writes just that column for each Id without first reading
        /// the products.
        /// </summary>
        [HttpPut("status")]
        public async Task<IActionResult> UpdateProductsStatus(IEnumerable<UpdateProductStatusDto> updateProductStatusDtos)
        {
            foreach (var item in updateProductStatusDtos)
            {
                var productEntity = new Product
                {
                    Id = item.Id,
                    InSale = item.InSale
                };
                _dbContext.Entry(productEntity).Property(t => t.InSale).IsModified = true;
            }

            // The row count decides whether clients are told. An empty request list saves 0 rows
            // and returns Ok with no broadcast and no synchronization.
            var rowscount = await _dbContext.SaveChangesAsync();

            if (rowscount > 0)
            {
                _fireAndForgetSynchronizationSender.Execute();
                await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
            }

            return Ok(Result.Success);
        }

        [HttpGet("all")]
        public async Task<IEnumerable<Product>> GetAllProducts()
        {
            // Returns full entities, untracked, with soft-deleted rows left out. Navigation
            // collections are not included.
            return await _dbContext.Products
            .AsNoTracking()
            .Where(x => !x.IsDeleted)
            .ToListAsync();
        }
        
        [HttpGet("combo-with-items")]
        public async Task<IEnumerable<ComboProductWithItemsDto>> GetComboProductsWithItems()
        {
            // The nested projection makes EF fetch each combo together with its ProductComboItems
            // in one query. Each inner entry takes its Title from the ComboItem navigation and
            // keeps the Count from the link row.
            return await _dbContext.Products
            .Where(x => !x.IsDeleted && x.IsCombo)
            .Select(p => new ComboProductWithItemsDto()
            {
                Id = p.Id,
                Title = p.Title,
                InnerProducts = p.ProductComboItems
                .Select(ci => new ComboInnerProductDto()
                {
                    Id = ci.ComboItemId,
                    Title = ci.ComboItem.Title,
                    Count = ci.Count
                })
            })
            .AsNoTracking()
            .ToListAsync();
        }
        


        /// <summary>
        /// Builds the filter one step at a time on an IQueryable, so only one SQL statement runs
        /// for the page and one for the count. A filter value of 0 for categoryId or labelFilter,
        /// or -1 for inSaleSearch, means "no filter".
        /// </summary>
        [HttpGet]
        public async Task<PaginationObject<ProductViewDto>> GetProducts(int currentPage, int pageSize, int inSaleSearch, int categoryId = 0, string searchingString = null, int labelFilter = 0)
        {
            IQueryable<Product> productsQuery = _dbContext.Products
                .Where(p => p.IsDeleted == false);

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is a case-insensitive LIKE. The search text is placed between % signs, so
                // "tea" matches any title containing "tea" in any case. A % or _ typed by the user
                // works as a wildcard.
                productsQuery = productsQuery.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }

            if (categoryId != 0)
            {
                productsQuery = productsQuery.Where(x => x.ProductCategoryId == categoryId);
            }

            // -1 disables this filter. 0 selects products not on sale, and any other value, such
            // as 1 or 5, selects products on sale.
            if (inSaleSearch != -1)
            {
                bool inSale = inSaleSearch != 0;
                productsQuery = productsQuery.Where(x => x.InSale == inSale);
            }

            // labelFilter 1 keeps products with UseLabel set. labelFilter 2 keeps products whose
            // Icps is null or not exactly 17 characters long. Any other value adds no condition.
            if (labelFilter == 1) // UseLabel = true
            {
                productsQuery = productsQuery.Where(x => x.UseLabel == true);
            }
            else if (labelFilter == 2)
            {
                productsQuery = productsQuery.Where(x => x.Icps == null || x.Icps.Length != 17);
            }

            // The recipe subqueries below are written against this IQueryable, so EF turns them
            // into correlated subqueries inside the main SELECT instead of running one query per
            // product.
            var recipeQuery = _dbContext.Recipes.AsQueryable();
            // DangerRecipe is true when a product has more than one recipe, or when its first
            // recipe has PortionYield 0. One recipe with yield 2 gives false, one recipe with
            // yield 0 gives true, and any two recipes give true. HasRecipeAndAnyItems needs an
            // item whose ingredient is not deleted and whose QuantityInPackaging is above 0.
            var query = productsQuery.Select(product => new ProductViewDto()
            {
                CategoryTitle = product.ProductCategory.Title,
                Title = product.Title,
                Id = product.Id,
                InSale = product.InSale,
                Price = product.Price,
                PrinterNames = product.ProductPrinterPlaces.Select(p => p.PrinterPlace.PrinterName),
                Priority = product.Priority,
                SelfPrice = product.SelfPrice,
                ProductCategoryId = product.ProductCategoryId,
                HasRecipe = recipeQuery.Any(f => f.ProductId == product.Id),
                HasRecipeAndAnyItems = recipeQuery.Any(f => f.ProductId == product.Id && f.RecipeItems.Any(z => !z.Ingredient.IsDeleted && z.QuantityInPackaging > 0)),
                DangerRecipe = recipeQuery.Count(f => f.ProductId == product.Id) > 1
                               || (recipeQuery.Any(f => f.ProductId == product.Id) && recipeQuery.First(f => f.ProductId == product.Id).PortionYield == 0),
                UserLabel = product.UseLabel
            });

            // The object initializer awaits Items first and the count second, so the DbContext is
            // never used by two queries at once. currentPage is 1-based: page 3 with pageSize 20
            // skips 40 rows and takes 20. ItemsCount counts the filtered query before paging, so
            // it is the total number of matches.
            return new PaginationObject<ProductViewDto>()
            {
                Items = await query
                .AsNoTracking()
                .OrderBy(x => x.Title)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync(),
                ItemsCount = await productsQuery.CountAsync()
            };
        }

        [HttpGet("images/{id}")]
        public async Task<IEnumerable<ProductPhoto>> GetProductImages(int id)
        {
            // The rows come back tracked, and PhotoPath is then overwritten in memory. No
            // SaveChangesAsync follows, so the stored relative path stays unchanged.
            var result = await _dbContext.ProductPhotos.Where(x => x.ProductId == id).ToListAsync();

            foreach (var item in result)
            {
                // Prefixes the stored path, which starts with a slash, with the request's scheme
                // and host. This turns it into an absolute URL the client can load directly.
                item.PhotoPath = $"{Request.Scheme}://{Request.Host}{item.PhotoPath}";
            }

            return result;
        }

        [HttpGet("kds")]
        public async Task<IEnumerable<ProductKDSDto>> GetProductsForKDS()
        {
            // Image is left empty here and filled in after a second query. Two flat queries are
            // run instead of one joined projection.
            var products = await _dbContext.Products
                .Where(x => !x.IsDeleted)
                .Select(t => new ProductKDSDto(t.Id, string.Empty, t.UseLabel, t.BarCode))
                .ToListAsync();

            // This stays a deferred Select over the in-memory list. EF turns the Contains below
            // into an IN list of these ids.
            var productsIdList = products.Select(t => t.ProductId);

            var productImages = await (
                from photo in _dbContext.ProductPhotos
                where productsIdList.Contains(photo.ProductId)
                select new
                {
                    photo.ProductId,
                    photo.PhotoPath
                }).ToListAsync();

            foreach (var item in products)
            {
                // When a product has several photos, the first one in the loaded list is used. A
                // product with no photo, or with a blank path, gets a null Image.
                var image = productImages.Find(t => t.ProductId == item.ProductId);

                item.Image = !string.IsNullOrWhiteSpace(image?.PhotoPath) ? $"{Request.Scheme}://{Request.Host}{image.PhotoPath}" : null;
            }

            return products;
        }

        [HttpGet("dto/{id}")]
        public async Task<IActionResult> GetProductDto(int id)
        {
            // The base URL is built before the query so EF can treat it as a constant and join it
            // to the photo path inside SQL.
            var baseUrl = $"{Request.Scheme}://{Request.Host}";

            // Soft-deleted products are not excluded here, so the id of a deleted product still
            // returns 200. Printers filters on the route id, which equals x.Id because the result
            // is restricted to x.Id == id. In each ProductComboItems entry, Product is filled with
            // the combo's inner item, not with the combo itself.
            var product = await _dbContext.Products.Select(x => new GetProductDto()
            {
                BarCode = x.BarCode,
                Icps = x.Icps,
                Id = x.Id,
                InSale = x.InSale,
                IsCombo = x.IsCombo,
                PackageCode = x.PackageCode,
                Price = x.Price,
                PrintProductPropertyItem = x.PrintProductPropertyItem,
                Priority = x.Priority,
                ProductCategoryId = x.ProductCategoryId,
                SelfPrice = x.SelfPrice,
                Title = x.Title,
                UseInServicePercentage = x.UseInServicePercentage,
                Coefficient = x.Coefficient,
                UseLabel = x.UseLabel,
                Image = x.ProductPhotos.Any() ? baseUrl + x.ProductPhotos.FirstOrDefault().PhotoPath : null,
                MeasureUnit = x.MeasureUnit,
                Measure = x.Measure,
                Description = x.Description,
                BarCodePrinterId = x.BarCodePrinterId,
                IsCatchWeight = x.IsCatchWeight,
                WarehouseId = x.WarehouseId,
                PackageCodeRu = x.PackageCodeRu,
                PackageCodeUz = x.PackageCodeUz,
                OwnerType = x.OwnerType,
                Printers = _dbContext.ProductPrinterPlaces.Where(pp => pp.ProductId == id).Select(pp => pp.PrinterPlace).ToList(),
                ProductComboItems = x.ProductComboItems.Select(c => new ProductComboItem
                {
                    ComboItemId = c.ComboItemId,
                    Count = c.Count,
                    ProductId = c.ProductId,
                    Product = c.ComboItem,
                }).ToList()
            }).FirstOrDefaultAsync(x => x.Id == id);

            if (product != null)
            {
                return Ok(product);
            }

            return NotFound();
        }

        [HttpGet("is-catch-weight")]
        public async Task<List<GetProductDto>> GetIsCatchWeightProducts()
        {
            // Returns catch-weight products that have a barcode printer assigned. Only Title,
            // Price and BarCodePrinterId are filled, and every other DTO field keeps its default
            // value.
            return await _dbContext.Products
                .Where(t => t.IsCatchWeight)
                .Where(t => t.BarCodePrinterId > 0)
                .Where(t => !t.IsDeleted)
                .Select(t => new GetProductDto
                {
                    Title = t.Title,
                    Price = t.Price,
                    BarCodePrinterId = t.BarCodePrinterId
                })
                .ToListAsync();
        }

        /// <summary>
        /// The checks run in this order: blank title, then printer barcode id, then synchronization
        /// mode, then duplicate title, then ICPS validation. The product and its first related rows
        /// are saved inside a transaction so the new Id can be used for combo items, the recipe and
        /// group items.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CreateProduct(ProductDto productDto)
        {
            // This returns 400 with no body, unlike the later failures, which carry a Result.
            if (string.IsNullOrWhiteSpace(productDto.Title))
            {
                return BadRequest();
            }

            var anySamePrinterBarcodeId = await AnySamePrinterBarcodeId(productDto);

            if (anySamePrinterBarcodeId)
            {
                return BadRequest(Result.CreateFail(Constants.PrinterBarCodeIdUniqueConstraint));
            }

            // Products can only be created when SynchronizationType is None. In any other mode the
            // request fails with the generic SomethingWentWrong code.
            if (_applicationStateProvider.SynchronizationType != SynchronizationType.None)
            {
                return BadRequest(Result.CreateFail(Constants.SomethingWentWrong));
            }

            productDto.Title = productDto.Title.Trim();

            // The title is trimmed first, so "Tea " and "Tea" count as the same title. The
            // comparison itself follows the database's string equality.
            bool titleAlreadyUsed = await _dbContext.Products.AnyAsync(t => t.Title == productDto.Title && !t.IsDeleted);
            if (titleAlreadyUsed)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }

            // Uses a blank Product only to receive UseLabel and the package names. Its Icps and
            // PackageCode are null, so the "unchanged" shortcut in HandleProductMark cannot apply
            // when the request has a non-blank Icps, and the external lookup always runs.
            var markProduct = new Product();

            var markHandleResult = await HandleProductMark(markProduct, productDto);
            if (!markHandleResult.IsSuccess)
            {
                return BadRequest(markHandleResult);
            }

            // There are two sources of combo items. Items in ProductComboItems are inserted
            // together with the product. Items in ProductComboItemsId are added after the first
            // save, because they need newProduct.Id.
            var newProduct = new Product()
            {
                BarCode = productDto.BarCode,
                InSale = productDto.InSale,
                Icps = productDto.Icps,
                IsCombo = productDto.IsCombo,
                PackageCode = productDto.PackageCode,
                Price = productDto.Price,
                Priority = productDto.Priority,
                ProductCategoryId = productDto.ProductCategoryId,
                UseInServicePercentage = productDto.UseInServicePercentage,
                PrintProductPropertyItem = productDto.PrintProductPropertyItem,
                SelfPrice = productDto.SelfPrice,
                Title = productDto.Title,
                ProductComboItems = productDto.ProductComboItems,
                Coefficient = productDto.Coefficient,
                UseLabel = markProduct.UseLabel,
                Description = productDto.Description,
                IsCatchWeight = productDto.IsCatchWeight,
                BarCodePrinterId = productDto.BarCodePrinterId,
                Measure = productDto.Measure,
                MeasureUnit = productDto.MeasureUnit,
                WarehouseId= productDto.WarehouseId,
                PackageCodeRu = markProduct.PackageCodeRu,
                PackageCodeUz = markProduct.PackageCodeUz,
                OwnerType = productDto.OwnerType,
                ProductPrinterPlaces = productDto.PrintersIds.Select(x => new ProductPrinterPlace()
                {
                    PrinterPlaceId = x
                }).ToList(),
                SyncId = Guid.NewGuid()
            };

            if (productDto.ProductPhotoDto != null && productDto.ImageChanged)
            {
                // SaveImage returns the stored name and a hash. The hash goes into ImageHash, and
                // the name becomes the only ProductPhoto of the new product.
                var (imageName, hash) = _imageService.SaveImage(productDto.ProductPhotoDto.ImagesByte, productDto.ProductPhotoDto.Extension);

                newProduct.ImageHash = hash;
                newProduct.ProductPhotos = new List<ProductPhoto>() { new ProductPhoto() { PhotoPath = imageName} };

            }

            using (var transaction = await _dbContext.Database.BeginTransactionAsync())
            {
                try
                {
                    _dbContext.Add(newProduct);

                    // This first save assigns newProduct.Id. The combo items, recipe and group
                    // items below all depend on it.
                    await _dbContext.SaveChangesAsync();

                    if (newProduct.IsCombo)
                    {
                        foreach (var item in productDto.ProductComboItemsId)
                        {
                            _dbContext.ProductComboItems.Add(new ProductComboItem()
                            {
                                Count = item.Count,
                                ComboItemId = item.Id,
                                ProductId = newProduct.Id
                            });
                        }

                        _memoryCache.Remove("ComboItem");
                    }
            
                    await _dbContext.SaveChangesAsync();

                    // Runs after the combo save so the recipe is linked to an existing product Id,
                    // inside the same open transaction.
                    await HandleRecipeWhileCreatingProduct(productDto.Recipe, newProduct.Id);

                    await HandleProductGroupItemWhileCreatingProduct(newProduct);

                    // Recalculation runs only when the product is a combo and at least one combo
                    // item id was sent. Its input is the combo rows saved just above.
                    if (newProduct.IsCombo && productDto.ProductComboItemsId.Any())
                    {
                        await _dbContext.RecalculateComboByMainProductsId(new int[] { newProduct.Id });
                    }

                    await transaction.CommitAsync();
                }
                catch (Exception e)
                {
                    // The exception is logged. The transaction is disposed without a commit and
                    // the request fails without notifying terminals.
                    _logger.LogError(e, "Что то пошло не так при  попытке создать товар");
                    return BadRequest(Result.CreateFail(Constants.SomethingWentWrong));
                }
            }

            // Clients are notified only after the commit. Any failure earlier returns from inside
            // the catch, so no broadcast is sent.
            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
            _fireAndForgetSynchronizationSender.Execute();
            
            return Ok(Result.Success);
        }

        /// <summary>
        /// Nothing is created when the recipe is missing, has no item list, or has an empty item
        /// list. Otherwise the DTO is turned into a recipe bound to productId.
        /// </summary>
        private async Task HandleRecipeWhileCreatingProduct(EntityRecipeDto productRecipeDto, int productId)
        {
            if (productRecipeDto == null
                || productRecipeDto.RecipeItems == null
                || !productRecipeDto.RecipeItems.Any())
            {
                return;
            }

            await _recipeService
                .CreateRecipe(productRecipeDto.ToRecipe(productId));
        }

        /// <summary>
        /// Adds the new product to each active, non-deleted product group whose settings link it to
        /// the product's category. If groups 3 and 7 are active and only group 7 has a
        /// ProductCategoryGroupItem for this category, one ProductGroupItem is added, for group 7.
        /// </summary>
        private async Task HandleProductGroupItemWhileCreatingProduct(Product product)
        {
            var productGroupsIds = await _dbContext.ProductGroups
                .Where(t => !t.IsDeleted)
                .Where(t => t.IsActive)
                .Select(t => t.Id)
                .ToListAsync();

            foreach (var id in productGroupsIds)
            {
                // Runs one lookup per group. Only the first matching link row is used.
                var productCategoryGroupItem = await _dbContext.ProductCategoryGroupItems
                       .FirstOrDefaultAsync(t => t.CategoryId == product.ProductCategoryId && t.ProductGroupId == id);

                if (productCategoryGroupItem != null)
                {
                    // Copies title, price, priority and description from the product, and sets
                    // SynchronizeWithCurrentProduct so the group item is marked as tied to this
                    // product.
                    var productGroupItem = new ProductGroupItem
                    {
                        ProductId = product.Id,
                        IsActive = true,
                        Priority = product.Priority,
                        ProductGroupId = id,
                        TitleRu = product.Title,
                        SynchronizeWithCurrentProduct = true,
                        Price = product.Price,
                        DescriptionRu = product.Description,
                        ProductCategoryGroupItemId = productCategoryGroupItem.Id
                    };
                    _dbContext.Add(productGroupItem);
                }
            }

            // One save covers all added group items. When no group matches, it writes nothing.
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// The existing row is loaded without tracking and later attached by
        /// SetProductPropertiesAsModified. The order matters: values that compare old and new, such
        /// as priceEqual and the group-item check, must be read before that call overwrites the
        /// instance.
        /// </summary>
        [HttpPut]
        public async Task<IActionResult> UpdateProduct([FromBody] ProductDto productDto)
        {
            var existedProduct = await _dbContext.Products.AsNoTracking().FirstOrDefaultAsync(x => x.Id == productDto.Id);

            if (existedProduct == null)
            {
                return NotFound();
            }

            // Uses the stored price before any change, so it still tells later code whether the
            // price moved.
            bool priceEqual = AreProductsPriceEqual(existedProduct.Price, productDto.Price);

            var anySamePrinterBarcodeId = await AnySamePrinterBarcodeId(productDto);

            if (anySamePrinterBarcodeId)
            {
                return BadRequest(Result.CreateFail(Constants.PrinterBarCodeIdUniqueConstraint));
            }

            productDto.Title = productDto.Title.Trim();

            // Uniqueness excludes the product itself, so saving a product under its current title
            // passes.
            bool titleAlreadyUsed = await _dbContext.Products.AnyAsync(t => t.Title == productDto.Title && !t.IsDeleted && t.Id != productDto.Id);

            if (titleAlreadyUsed)
            {
                return BadRequest(Result.CreateFail(Constants.TitleUniqueConstraint));
            }

            bool kioskMenuChanged = false;

            // Works on the loaded entity. If Icps and PackageCode are unchanged, the stored
            // UseLabel and package names are kept. Otherwise they are replaced with values from
            // the lookup before the row is written.
            var markHandleResult = await HandleProductMark(existedProduct, productDto);
            if (!markHandleResult.IsSuccess)
            {
                return BadRequest(markHandleResult);
            }

            //обновление продукта на стадии release, других таргетов
            if (_applicationStateProvider.SynchronizationType == SynchronizationType.None)
            {
                // On an image change, every existing photo file and row is removed first. A new
                // photo is added only if one is sent, so ImageChanged with a null ProductPhotoDto
                // clears the image.
                if (productDto.ImageChanged)
                {
                    var productPhotos = await _dbContext.ProductPhotos
                        .Where(t => t.ProductId == existedProduct.Id)
                        .ToListAsync();

                    _imageService.DeleteImages(productPhotos.Select(t => t.PhotoPath));

                    _dbContext.ProductPhotos.RemoveRange(productPhotos);

                    if (productDto.ProductPhotoDto != null)
                    {
                        var (imageName, hash) = _imageService.SaveImage(productDto.ProductPhotoDto.ImagesByte, productDto.ProductPhotoDto.Extension);

                        existedProduct.ImageHash = hash;

                        _dbContext.ProductPhotos.Add(new ProductPhoto()
                        {
                            PhotoPath = imageName,
                            ProductId = existedProduct.Id
                        });
                    }
                }
               
                // Combo links are always replaced in this branch, whatever IsCombo is. Stored
                // links are deleted and ProductComboItemsId is inserted, so sending an empty list
                // removes all of them.
                var productComboItems = await _dbContext.ProductComboItems
                                                   .Where(x => x.ProductId == productDto.Id)
                                                       .ToListAsync();
                foreach (var item in productComboItems)
                {
                    _dbContext.Entry(item).State = EntityState.Deleted;
                }

                foreach (var item in productDto.ProductComboItemsId)
                {
                    _dbContext.ProductComboItems.Add(new ProductComboItem()
                    {
                        ComboItemId = item.Id,
                        ProductId = productDto.Id,
                        Count = item.Count
                    });
                }

                // Must run before SetProductPropertiesAsModified. After that call the instance
                // already holds the request's values and the comparison would find no change.
                if (CurrentProductChangesRelatedOnProductGroupItem(existedProduct, productDto))
                {
                    //Пересчитать хэш для группы, чтоб позже синхронизировать ее
                    await _dbContext.GenerateNewHashForProductGroupsByProductId(existedProduct.Id);

                    kioskMenuChanged = true;
                }

                SetProductPropertiesAsModified(existedProduct, productDto);

                if (!priceEqual)
                {
                    // Runs after SetProductPropertiesAsModified, so existedProduct.Price is
                    // already the new price sent in the request.
                    await _dbContext.SetNewPriceProductGroupItems(existedProduct.Id, existedProduct.Price);
                }

                await HandleRecipeWhenUpdateProduct(productDto);
            }

            //есть вероятность, что продукт пришел с других таргетов
            else
            {
                // In other synchronization modes only scalar fields are copied. Photos, combo
                // links, group hashes, group prices and recipes are left as stored.
                SetProductPropertiesAsModified(existedProduct, productDto);
            }

            // Printer links are replaced in both branches. One SaveChangesAsync then writes the
            // product, the photos, the combo links and the printer links together.
            await HandlePrinter(existedProduct.Id, productDto.PrintersIds);

            await _dbContext.SaveChangesAsync();

            // Uses the updated IsCombo. Recalculation needs the combo rows saved by the line
            // above, so it runs after the save.
            if (_applicationStateProvider.SynchronizationType == SynchronizationType.None && existedProduct.IsCombo && productDto.ProductComboItemsId.Any())
            {
                await _dbContext.RecalculateComboByMainProductsId(new int[] { existedProduct.Id });
            }

            _logger.LogInformation($"Product Updated {existedProduct.Id}\n" +
                $"{existedProduct.Title} --- {productDto.Title}\n" +
                $"{existedProduct.Price} --- {productDto.Price}");

            if (kioskMenuChanged)
            {
                await _kioskHubContext.Clients.All.SendAsync("KioskMenuChanged");
            }

            _fireAndForgetSynchronizationSender.Execute();

            _memoryCache.Remove("ComboItem");

            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");

            return Ok(Result.Success);
        }

        /// <summary>
        /// Unlike creation, an empty but non-null item list is still passed to UpdateRecipe. Only a
        /// missing recipe or a null item list skips the update.
        /// </summary>
        private async Task HandleRecipeWhenUpdateProduct(ProductDto productDto)
        {
            if (productDto.Recipe == null || productDto.Recipe.RecipeItems == null)
            {
                return;
            }

            var recipe = productDto.Recipe.ToRecipe(productDto.Id);

            await _recipeService
                .UpdateRecipe(recipe);
        }

        /// <summary>
        /// Soft delete: only IsDeleted is set. Photos, combo links and printer links stay, and
        /// listing queries that filter on IsDeleted stop returning the product.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteProduct(int id)
        {
            var product = await _dbContext.Products.FindAsync(id);

            if (product == null)
            {
                return NotFound();
            }

            product.IsDeleted = true;
            // FindAsync returns a tracked entity, so the change is already detected. This line
            // also flags the column as modified explicitly.
            _dbContext.Entry(product).Property(x => x.IsDeleted).IsModified = true;
            await _dbContext.SaveChangesAsync();

            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
            _fireAndForgetSynchronizationSender.Execute();

            _memoryCache.Remove("ComboItem");

            return Ok();
        }

        [HttpGet("images/list")]
        public async Task<IEnumerable<ProductPhoto>> GetImages()
        {
            // Loads every photo in the database. Paths become absolute URLs only in the response,
            // and nothing is saved.
            var result = await _dbContext.ProductPhotos.ToListAsync();

            foreach (var item in result)
            {
                item.PhotoPath = $"{Request.Scheme}://{Request.Host}{item.PhotoPath}";
            }

            return result;
        }

        /// <summary>
        /// Adds categories and products from the request. Existing ones are never changed. Each new
        /// product is placed in the first non-deleted warehouse, and the response carries the
        /// number of rows written.
        /// </summary>
        [HttpPost("import")]
        public async Task<IActionResult> ImportJowiProducts(IEnumerable<CategoryImport> categories)
        {
            var anyWarehouse = await _dbContext.Warehouses.AnyAsync(w => !w.IsDeleted);

            //нельзя сохранять если нету склада
            if (anyWarehouse is false)
            {
                return BadRequest(Result.Fail);
            }
            
            _logger.LogInformation("Начата импорт");

            // The highest priority among non-deleted categories, or 0 when there are none. Each
            // new category takes the next value: with a maximum of 12, two new categories get 13
            // and 14.
            var categoryPriority = (await _dbContext.ProductCategories
                                                   .Where(x => !x.IsDeleted)
                                                   .OrderByDescending(x => x.Priority)
                                                   .FirstOrDefaultAsync())?.Priority ?? 0;
            
            // Categories are matched by exact title. ToDictionaryAsync throws if two non-deleted
            // categories share a title.
            var existingCategories = await _dbContext.ProductCategories
                .Where(x => !x.IsDeleted)
                .ToDictionaryAsync(x => x.Title, x => x);

            var existingProducts = await _dbContext.Products.Where(x => !x.IsDeleted).ToListAsync();
            // FirstAsync has no ordering, so with several warehouses the database decides which
            // one is used.
            var warehouse = await _dbContext.Warehouses.AsNoTracking().FirstAsync(w => !w.IsDeleted);
            // Works like the category priority. With a current maximum of 40, the imported
            // products get 41, 42 and so on across all categories.
            int productPriority = existingProducts.Any() ? existingProducts.Max(p => p.Priority) : 0;

            foreach (var category in categories)
            {
                if (!existingCategories.TryGetValue(category.Title, out var existingCategory))
                {
                    var newCategory = new ProductCategory
                    {
                        Title = category.Title,
                        Priority = ++categoryPriority,
                        InSale = true,
                        Products = new List<Product>()
                    };

                    _dbContext.ProductCategories.Add(newCategory);
                    existingCategory = newCategory;
                    // New categories are stored in the dictionary, so a later request entry with
                    // the same title reuses them instead of adding a second one.
                    existingCategories[category.Title] = newCategory;
                }

                var newProducts = new List<Product>();

                foreach (var productImport in category.Products)
                {
                    // A product counts as existing only if both the title and the category Id
                    // match. A new category does not have its real Id yet, so its products never
                    // match. New products are also not added to existingProducts, so a title
                    // listed twice in one request is inserted twice.
                    var productExists = existingProducts.Any(p =>
                        p.Title == productImport.Title
                        && p.ProductCategoryId == existingCategory.Id);

                    if (!productExists)
                    {
                        newProducts.Add(new Product
                        {
                            ProductCategory = existingCategory,
                            Title = productImport.Title,
                            Icps = productImport.Icps,
                            PackageCode = productImport.PackageCode,
                            Price = productImport.Price,
                            Priority = ++productPriority,
                            InSale = true,
                            UseInServicePercentage = true,
                            WarehouseId = warehouse.Id,
                            BarCode = productImport.Barcode
                        });
                    }
                }

                // Categories loaded without Include usually have a null Products collection, so
                // their products are added through the DbSet. New categories own a List, so their
                // products go into it. Both ways save with ProductCategory already set.
                if (existingCategory.Products == null ||
                    existingCategory.Products.IsReadOnly)
                {
                    _dbContext.Products.AddRange(newProducts);
                }
                else
                {
                    foreach (var product in newProducts)
                    {
                        existingCategory.Products.Add(product);
                    }
                }
            }

            // The count covers categories and products. One new category with three products
            // returns 4.
            var rowsCount = await _dbContext.SaveChangesAsync();

            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
            _fireAndForgetSynchronizationSender.Execute();

            return Ok(Result<int>.CreateSuccess(rowsCount));
        }

        /// <summary>
        /// Applies the same change to many products. Each field is applied only when its Change
        /// flag is set or its nullable value is present. An ICPS lookup happens only when both Icps
        /// and PackageCode are sent.
        /// </summary>
        [HttpPut("range")]
        public async Task<IActionResult> UpdateRangeProduct(UpdateRangeProductDto updateRangeProductDto)
        {
            _logger.LogInformation("Запрос на изменение bulk products count:{Count}", updateRangeProductDto.ProductsId.Count());

            bool? useLabel = null;
            string packageNameRu = null;
            string packageNameUz = null;

            // Works like HandleProductMark. The lookup result gives one UseLabel and one pair of
            // package names, which are then applied to every selected product.
            if (updateRangeProductDto.Icps != null && updateRangeProductDto.PackageCode != null)
            {
                var mxikResult = await _tasnifProductValidator.GetMxikInfoByIcps(updateRangeProductDto.Icps);

                if (!mxikResult.IsSuccess)
                {
                    return BadRequest(Result.CreateFail(mxikResult.ErrorCode));
                }

                var icpsProduct = mxikResult.Value.FirstOrDefault(t => t.Mxik == updateRangeProductDto.Icps);

                if (icpsProduct == null)
                {
                    return BadRequest(Result.CreateFail(151));
                }

                var packagesCodes = icpsProduct.Packages.Select(t => t.Code.ToString());

                // A non-null but blank code reaches this point and fails with 152 before the
                // package search.
                if (string.IsNullOrWhiteSpace(updateRangeProductDto.PackageCode))
                {
                    return BadRequest(Result.CreateFail(152));
                }

                var trimmedPackageCode = updateRangeProductDto.PackageCode;

                var packageProduct = icpsProduct.Packages.FirstOrDefault(t => t.Code.ToString() == trimmedPackageCode);

                if (packageProduct == null)
                {
                    return BadRequest(Result.CreateFail(152));
                }

                useLabel = icpsProduct.UseLabel;
                packageNameRu = packageProduct.NameRu;
                packageNameUz = packageProduct.NameLat;
            }

            // Ids that match no product are ignored. Found products are tracked, so setting their
            // properties below is enough for the final save.
            var productsToUpdate = await _dbContext.Products.Where(t => updateRangeProductDto.ProductsId.Contains(t.Id)).ToListAsync();

            bool allowedWarehouseChange = _applicationStateProvider.SynchronizationType == SynchronizationType.None;

            foreach (var product in productsToUpdate)
            {
                if (updateRangeProductDto.ChangePrice)
                {
                    // Group item prices follow only in SynchronizationType None, and only when the
                    // price really changes. This runs once per product, each time with the
                    // product's old price still in place.
                    if (_applicationStateProvider.SynchronizationType == SynchronizationType.None && !AreProductsPriceEqual(product.Price, updateRangeProductDto.Price))
                    {
                        await _dbContext.SetNewPriceProductGroupItems(product.Id, updateRangeProductDto.Price);
                    }

                    product.Price = updateRangeProductDto.Price;
                }

                if (updateRangeProductDto.InSale.HasValue)
                {
                    product.InSale = updateRangeProductDto.InSale.Value;
                }

                if (updateRangeProductDto.ChangeCategoryId)
                {
                    product.ProductCategoryId = updateRangeProductDto.ProductCategoryId;
                }

                if (updateRangeProductDto.ChangeIcps)
                {
                    product.Icps = updateRangeProductDto.Icps;
                }

                if (updateRangeProductDto.ChangeBarCode)
                {
                    product.BarCode = updateRangeProductDto.BarCode;
                }

                if (updateRangeProductDto.UseInServicePercentage.HasValue)
                {
                    product.UseInServicePercentage = updateRangeProductDto.UseInServicePercentage.Value;
                }

                if (updateRangeProductDto.ChangePackageCode)
                {
                    product.PackageCode = updateRangeProductDto.PackageCode;
                }

                if (updateRangeProductDto.ChangeMeasure)
                {
                    product.Measure = updateRangeProductDto.Measure;
                }

                if (updateRangeProductDto.ChangeMeasureUnit)
                {
                    product.MeasureUnit = updateRangeProductDto.MeasureUnit;
                }

                // The warehouse is changed only when the flag is set and SynchronizationType is
                // None. In other modes it is ignored and no error is returned.
                if (updateRangeProductDto.ChangeWarehouse && allowedWarehouseChange)
                {
                    product.WarehouseId = updateRangeProductDto.WarehouseId;
                }

                if (updateRangeProductDto.IsCatchWeight.HasValue)
                {
                    product.IsCatchWeight = updateRangeProductDto.IsCatchWeight.Value;
                }

                if (updateRangeProductDto.ChangePrintProductPropertyItem)
                {
                    product.PrintProductPropertyItem = updateRangeProductDto.PrintProductPropertyItem;
                }

                // Set whenever the lookup ran, even if ChangeIcps is false. Without the lookup,
                // UseLabel and the package names keep their stored values.
                if (useLabel.HasValue)
                {
                    product.UseLabel = useLabel.Value;
                }

                if (packageNameRu != null)
                {
                    product.PackageCodeRu = packageNameRu;
                }

                if (packageNameUz != null)
                {
                    product.PackageCodeUz = packageNameUz;
                }
            }

            //Ниже условие для штрих кодов.
            //Как на фронте описано, для применения - должны удалить все, и после сохранить выбранные.

            //На фронте условие таково, либо выберет принтеры, либо выберет удалить все
            if (updateRangeProductDto.ChangePrinters)
            {
                // The existing links of all selected products are removed before the new set is
                // added. If PrintersIds is empty, every selected product ends up with no printer.
                var currentProductPrinters = await _dbContext.ProductPrinterPlaces.Where(x => updateRangeProductDto.ProductsId.Contains(x.ProductId)).ToListAsync();

                _dbContext.RemoveRange(currentProductPrinters);

                //значит выбрал принтера
                if (updateRangeProductDto.PrintersIds.Any())
                {
                    // Creates one link for each pair of distinct product and printer. Products
                    // {1,2} with printers {5,5,6} give four rows: 1-5, 1-6, 2-5 and 2-6.
                    foreach (var productId in updateRangeProductDto.ProductsId.Distinct())
                    {
                        foreach (var printer in updateRangeProductDto.PrintersIds.Distinct())
                        {
                            _dbContext.ProductPrinterPlaces.Add(new ProductPrinterPlace
                            {
                                PrinterPlaceId = printer,
                                ProductId = productId
                            });
                        }
                    }
                }
            }

            // Like the other write endpoints, a bulk update sends ReloadMenu and starts
            // synchronization.
            await _dbContext.SaveChangesAsync();

            await _commonHubContext.Clients.All.SendAsync("ReloadMenu");
            _fireAndForgetSynchronizationSender.Execute();

            return Ok(Result.Success);
        }

        [HttpPost("create-recipe")]
        public async Task<IActionResult> CreateRecipeForProduct(CreateRecipeProduct createRecipeProduct)
        {
            // Recipe creation is only allowed outside the call centre.
            if (_applicationStateProvider.ApplicationState is not ApplicationState.FoodPoint)
            {
                return BadRequest(Result.CreateFail(Constants.NoAccess));
            }

            // Creates a one-item recipe for a product that has none. Its only item is an
            // ingredient named like the product, and a unit type is found or created for it.
            var product = await _dbContext.Products.FirstOrDefaultAsync(x => x.Id == createRecipeProduct.ProductId);

            if (product == null)
            {
                return NotFound();
            }

            var recipe = await _dbContext.Recipes.FirstOrDefaultAsync(x => x.ProductId == createRecipeProduct.ProductId);

            if (recipe != null)
            {
                return BadRequest(Result.CreateFail(Constants.ProductAlreadyHasRecipe));
            }

            // The unit type is matched by one of four fixed titles. If none exists, it is created
            // and saved at once so its Id can be given to the ingredient.
            var unitType = await _dbContext.UnitTypes.FirstOrDefaultAsync(f => f.Title == "шт"
                                                                || f.Title == "Количество"
                                                                || f.Title == "количество"
                                                                || f.Title == "dona");

            if (unitType == null)
            {
                unitType = new UnitType { Title = "шт" };

                _dbContext.UnitTypes.Add(unitType);
                await _dbContext.SaveChangesAsync();
            }

            // An ingredient is reused when its title equals the product title exactly. Otherwise
            // one is created and saved immediately to get the Id the recipe item needs.
            var ingredient = await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.Title == product.Title);

            if (ingredient == null)
            {
                ingredient = new Ingredient
                {
                    Title = product.Title,
                    IngredientType = IngredientType.NonAlco,
                    UnitTypeId = unitType.Id
                };
                _dbContext.Ingredients.Add(ingredient);
                await _dbContext.SaveChangesAsync();
            }

            var recipeItems = new List<RecipeItemPresentation>()
            {
                new RecipeItemPresentation(0, 1, 0, 0, 1, 1, 1, 0, ingredient.Id)
            };

            // Recipe with portion yield 1, the ProductLeftovers write-off method and the current
            // local time. The service's result decides whether the response is Ok or BadRequest.
            var result = await _recipeService
                .CreateRecipe(new RecipePresentation(DateTime.Now, WriteOffMethod.ProductLeftovers, productId: product.Id, ingredientId: null, portionYield: 1, recipeItems));

            return result.IsSuccess ? Ok(Result.Success) : BadRequest(result);
        }

        /// <summary>
        /// Copies the editable scalar fields from the request onto the entity. UseLabel, ImageHash
        /// and the package names are not copied, because they were already set on the same instance
        /// by HandleProductMark and the image step.
        /// </summary>
        private void SetProductPropertiesAsModified(Product product, ProductDto productDto)
        {
            product.Title = productDto.Title;
            product.SelfPrice = productDto.SelfPrice;
            product.Price = productDto.Price;
            product.Priority = productDto.Priority;
            product.InSale = productDto.InSale;
            product.ProductCategoryId = productDto.ProductCategoryId;
            product.Icps = productDto.Icps;
            product.BarCode = productDto.BarCode;
            product.UseInServicePercentage = productDto.UseInServicePercentage;
            product.IsCombo = productDto.IsCombo;
            product.PackageCode = productDto.PackageCode;
            product.PrintProductPropertyItem = productDto.PrintProductPropertyItem;
            product.Coefficient = productDto.Coefficient;
            product.Description = productDto.Description;
            product.Measure = productDto.Measure;
            product.MeasureUnit = productDto.MeasureUnit;
            product.IsCatchWeight = productDto.IsCatchWeight;
            product.BarCodePrinterId = productDto.BarCodePrinterId;
            product.WarehouseId = productDto.WarehouseId;
            product.OwnerType = productDto.OwnerType;

            #region Тут флаги, для контроля

            _dbContext.Entry(product).Property(x => x.Title).IsModified = true;
            _dbContext.Entry(product).Property(x => x.SelfPrice).IsModified = true;
            _dbContext.Entry(product).Property(x => x.Price).IsModified = true;
            _dbContext.Entry(product).Property(x => x.Priority).IsModified = true;
            _dbContext.Entry(product).Property(x => x.InSale).IsModified = true;
            _dbContext.Entry(product).Property(x => x.ProductCategoryId).IsModified = true;
            _dbContext.Entry(product).Property(x => x.Icps).IsModified = true;
            _dbContext.Entry(product).Property(x => x.BarCode).IsModified = true;
            _dbContext.Entry(product).Property(x => x.UseInServicePercentage).IsModified = true;
            _dbContext.Entry(product).Property(x => x.IsCombo).IsModified = true;
            _dbContext.Entry(product).Property(x => x.PackageCode).IsModified = true;
            _dbContext.Entry(product).Property(x => x.PrintProductPropertyItem).IsModified = true;
            _dbContext.Entry(product).Property(x => x.UseLabel).IsModified = true;
            _dbContext.Entry(product).Property(x => x.Coefficient).IsModified = true;
            _dbContext.Entry(product).Property(x => x.ImageHash).IsModified = true;
            _dbContext.Entry(product).Property(x => x.Description).IsModified = true;
            _dbContext.Entry(product).Property(x => x.MeasureUnit).IsModified = true;
            _dbContext.Entry(product).Property(x => x.Measure).IsModified = true;
            _dbContext.Entry(product).Property(x => x.BarCodePrinterId).IsModified = true;
            _dbContext.Entry(product).Property(x => x.IsCatchWeight).IsModified = true;
            _dbContext.Entry(product).Property(x => x.WarehouseId).IsModified = true;
            _dbContext.Entry(product).Property(x => x.OwnerType).IsModified = true;

            // Setting the whole entry to Modified marks every property as modified. The full row
            // is therefore written from this instance, including PackageCodeRu, PackageCodeUz and
            // columns not copied above, which keep the values loaded from the database.
            _dbContext.Entry(product).State = EntityState.Modified;

            #endregion
        }

        /// <summary>
        /// True when price, priority, sale flag, category, measure or measure unit differ from the
        /// stored values, or when the image changed. A change to only the title or description
        /// returns false.
        /// </summary>
        private bool CurrentProductChangesRelatedOnProductGroupItem(Product product, ProductDto productDto)
        {
            return product.Price != productDto.Price
                || product.Priority != productDto.Priority
                || product.InSale != productDto.InSale
                || product.ProductCategoryId != productDto.ProductCategoryId
                || product.Measure != productDto.Measure
                || product.MeasureUnit != productDto.MeasureUnit
                || productDto.ImageChanged;
        }

        /// <summary>
        /// Replaces all printer links of one product. It only stages the changes, and the caller's
        /// SaveChangesAsync writes them. An empty printersIds list leaves the product with no
        /// printer.
        /// </summary>
        private async Task HandlePrinter(int productId, IEnumerable<int> printersIds)
        {
            var productPrinters = await _dbContext.ProductPrinterPlaces.Where(x => x.ProductId == productId)
                                        .ToListAsync();

            _dbContext.RemoveRange(productPrinters);

            _dbContext.ProductPrinterPlaces.AddRange(printersIds.Select(x => new ProductPrinterPlace
            {
                PrinterPlaceId = x,
                ProductId = productId
            }));
        }

        /// <summary>
        /// An order counts as open while its Closed value is DateTime.MinValue. The method is true
        /// if any open order holds an item of this product.
        /// </summary>
        private async Task<bool> IsProductMeetsInActiveOrders(int productId)
        {
            var orderItemExists = await _dbContext.OrderItems
             .Where(x => x.Order.Closed == DateTime.MinValue)
             .AnyAsync(x => x.ProductId == productId);

            return orderItemExists;
        }

        /// <summary>
        /// Exact decimal comparison. Decimal equality ignores scale, so 10.0 and 10.00 are equal,
        /// but 10.00 and 10.001 are not.
        /// </summary>
        private bool AreProductsPriceEqual(decimal price1, decimal price2)
        {
            return price1 == price2;
        }

        /// <summary>
        /// A BarCodePrinterId of 0 means "not assigned" and is never checked. Otherwise the check
        /// fails if another non-deleted product already uses the same id. The product itself is
        /// left out by its Id, so saving it again with its own id passes.
        /// </summary>
        private async Task<bool> AnySamePrinterBarcodeId(ProductDto productDto)
        {
            if (productDto.BarCodePrinterId == 0)
            {
                return false;
            }

            return await _dbContext.Products
                .Where(t => !t.IsDeleted)
                .AnyAsync(t => t.BarCodePrinterId == productDto.BarCodePrinterId
                && t.Id != productDto.Id);
        }

        [HttpGet("has-recipes")]
        public async Task<IEnumerable<GetProductDto>> GetOnlyProductsWithRecipes()
        {
            // Builds one entry per recipe bound to a product. A product with two recipes appears
            // twice, and products marked deleted are not filtered out.
            return await _dbContext.Recipes
            .Where(t => t.ProductId != null)
            .Select(f => new GetProductDto()
            {
                Title = f.Product.Title,
                Id = f.Product.Id,
                ProductCategoryId = f.Product.ProductCategoryId
            }
            ).ToListAsync();
        }



        /// <summary>
        /// Fills UseLabel and the package names on the given product and returns a Result. Success
        /// means the ICPS and package code are valid, or that no lookup was needed. The failure
        /// codes come from the validator, or are 151 when the ICPS is not in the lookup result and
        /// 152 when the package code is blank or unknown.
        /// </summary>
        private async Task<Result> HandleProductMark(Product product, ProductDto productDto)
        {
            // Without an ICPS the product is marked as not requiring a label. The stored package
            // names are left as they are.
            if (string.IsNullOrWhiteSpace(productDto.Icps))
            {
                product.UseLabel = false;
                return Result.Success;
            }

            // When the ICPS and package code match the values already on the entity, the external
            // lookup is skipped and the current UseLabel and package names are kept.
            if (product.Icps == productDto.Icps && product.PackageCode == productDto.PackageCode)
            {
                return Result.Success;
            }

            var mxikResult = await _tasnifProductValidator.GetMxikInfoByIcps(productDto.Icps);
            if (!mxikResult.IsSuccess)
            {
                return Result.CreateFail(mxikResult.ErrorCode);
            }

            _logger.LogInformation("Ответ от tasnif soliq для продукта {ProductName} найдено {N} записей", product.Title, mxikResult.Value.Count());

            // The lookup can return several records. Only one whose Mxik equals the requested ICPS
            // exactly is accepted.
            var matchingProduct = mxikResult.Value.FirstOrDefault(t => t.Mxik == productDto.Icps);

            if (matchingProduct == null)
            {
                return Result.CreateFail(151);
            }

            var packagesCodes = matchingProduct.Packages.Select(t => t.Code.ToString());

            _logger.LogInformation("Проверка валидности кода упаковки {PackageCode} найдено в tasnif {Packages}", productDto.PackageCode, "[" + string.Join(',', packagesCodes) + "]");

            if (string.IsNullOrWhiteSpace(productDto.PackageCode))
            {
                return Result.CreateFail(152);
            }

            // Packages are matched by exact, case-sensitive text against Code.ToString(), so extra
            // spaces or different formatting in the request do not match.
            var packageProduct = matchingProduct.Packages.FirstOrDefault(t => t.Code.ToString() == productDto.PackageCode);

            if (packageProduct == null)
            {
                return Result.CreateFail(152);
            }

            product.PackageCodeRu = packageProduct.NameRu;
            product.PackageCodeUz = packageProduct.NameLat;

            _logger.LogInformation("Подлежит обязательной маркировке {Result}", matchingProduct.UseLabel ? "Да" : "Нет");

            product.UseLabel = matchingProduct.UseLabel;
            return Result.Success;
        }

        [HttpPost("validate-onkm")]
        public async Task<IActionResult> ValidateProductMark(ProductValidationOnkm productValidationOnkm)
        {
            // Wraps the single mark in an array for the validator's batch method. The validator's
            // result is returned as is, with 200 on success and 400 otherwise.
            var result = await _tasnifProductValidator.CheckMarkProductCanBeSold(new[] { productValidationOnkm }, false);

            return result.IsSuccess
                ? Ok(result)
                : BadRequest(result);
        }

        /// <summary>
        /// Starts a background refresh of UseLabel for all products and returns at once.
        /// CanRequestUpdate limits how often this may happen.
        /// </summary>
        [HttpPost("update-labels")]
        public IActionResult UpdateProductLabels()
        {
            if (!_tasnifProductValidator.CanRequestUpdate())
            {
                return BadRequest(Result.CreateFail(Constants.SomethingWentWrong, "Запрос можно делать не чаще чем раз в 5 минут"));
            }

            // The worker id is read before the background task starts, because the request is
            // finished once the response is returned.
            var workerId = GetWorkerIdFromRequestHeader();

            // Запускаем фоновую задачу
            Task.Run(async () =>
            {
                try
                {
                    await _tasnifProductValidator.UpdateAllProductsUseLabelAsync(workerId);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Ошибка при фоновом обновлении UseLabel");
                }
            });

            return Ok(Result.Success);
        }

        [HttpGet("label-update-status")]
        public async Task<IActionResult> GetLabelUpdateStatus()
        {
            var lastLog = await _tasnifProductValidator.GetLastUpdateLogAsync();

            // With no log yet, an update is reported as allowed without asking the validator.
            if (lastLog == null)
            {
                return Ok(new LabelUpdateStatusDto
                {
                    HasPreviousUpdate = false,
                    CanRequestUpdate = true
                });
            }

            // Reports the last logged run: who started it, how many products were checked and
            // changed, whether it completed and any error. The worker name is null when the log
            // has no worker.
            return Ok(new LabelUpdateStatusDto
            {
                HasPreviousUpdate = true,
                LastUpdateAt = lastLog.RequestedAt,
                RequestedByWorkerName = lastLog.RequestedByWorker?.Name,
                TotalProductsChecked = lastLog.TotalProductsChecked,
                TotalProductsChanged = lastLog.TotalProductsChanged,
                IsCompleted = lastLog.IsCompleted,
                ErrorMessage = lastLog.ErrorMessage,
                CanRequestUpdate = _tasnifProductValidator.CanRequestUpdate()
            });
        }
    }
}
