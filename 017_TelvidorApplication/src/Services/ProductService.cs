/*
 * Builds the menu data that desktop and kiosk clients read, using Entity Framework Core queries
 * over products, categories, product groups and favourites. Each method builds an absolute base
 * URL from the current HTTP request's scheme and host and prepends it to stored image paths, so
 * these methods need an active HttpContext. Both desktop methods return categories, products and
 * the shared favourites list from GetFavouriteProducts. The kiosk method reads the product group
 * chosen in the kiosk settings and returns only the categories that end up with at least one
 * product. Queries on the shared DbContext are awaited one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Services;

namespace Telvidor.Application.Services
{
    public class ProductService : IProductService
    {
        /// <summary>
        /// Scoped database context shared by every query in this service; each query is awaited
        /// before the next one starts.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Gives the request scheme and host that turn relative image paths into absolute URLs.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        public ProductService(TelviDorDbContext dbContext, IHttpContextAccessor httpContextAccessor)
        {
            _dbContext = dbContext;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Returns every category and product that is not deleted and is on sale, each list sorted
        /// by Priority, plus the favourites list.
        /// </summary>
        public async Task<DesktopMenu> GetDesktopProducts()
        {
            var url = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}";

            // A category with a null or whitespace Image gets a null image instead of a bare base
            // URL.
            var categories = await _dbContext.ProductCategories
                .AsNoTracking()
                .Where(x => !x.IsDeleted)
                .Where(x => x.InSale)
                .OrderBy(t => t.Priority)
                .Select(category => new MDesktopProductCategory(
                    category.Id,
                    category.ParentCategoryId,
                    category.Title,
                    string.IsNullOrWhiteSpace(category.Image) ? null : url + category.Image,
                    category.Priority,
                    category.ProductsPerRow
                )).ToListAsync();

            // The image is the first photo of the product prefixed with the base URL, or null when
            // the product has no photos.
            var products = await _dbContext.Products
                .AsNoTracking()
                .Where(x => !x.IsDeleted)
                .Where(x => x.InSale)
                .OrderBy(t => t.Priority)
                .Select(product => new MDesktopProduct(
                    product.Id,
                    product.Title,
                    product.Price,
                    product.Priority,
                    product.InSale,
                    product.IsCombo,
                    product.IsCatchWeight,
                    product.ProductCategoryId,
                    product.BarCodePrinterId,
                    product.BarCode,
                    product.Icps,
                    product.UseInServicePercentage,
                    product.UseLabel,
                    product.ProductPhotos.Any() ? url + product.ProductPhotos.First().PhotoPath : null
                )).ToListAsync();

            var favouriteProducts = await GetFavouriteProducts();

            return new DesktopMenu(categories, products, favouriteProducts);
        }

        /// <summary>
        /// Like GetDesktopProducts, but limited to the product group with the given id: the title,
        /// price and priority come from the group item, not from the base product or category.
        /// </summary>
        public async Task<DesktopMenu> GetDesktopProductByProductGroupId(int id)
        {
            var url = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}";

            // Because && binds tighter than ||, an item is kept when it is active and either
            // ForceActive is set or its category is on sale. For example, an active, forced item
            // whose category has InSale false is still listed.
            var categories = await _dbContext.ProductCategoryGroupItems
                .Where(x => x.IsActive && x.ForceActive || x.IsActive && x.Category.InSale)
                .Where(x => !x.Category.IsDeleted)
                .Where(x => x.ProductGroupId == id)
                .OrderBy(t => t.Priority)
                .Select(productGroupCategory => new MDesktopProductCategory(
                    productGroupCategory.CategoryId,
                    productGroupCategory.ParentCategoryId,
                    productGroupCategory.TitleRu,
                    string.IsNullOrWhiteSpace(productGroupCategory.Category.Image) ? null : url + productGroupCategory.Category.Image,
                    productGroupCategory.Priority,
                    productGroupCategory.Category.ProductsPerRow
                )).ToListAsync();

            // Uses the same active-and-forced-or-on-sale rule as the categories; the DTO's on-sale
            // flag receives the group item's IsActive value.
            var products = await _dbContext.ProductGroupItems
                .Where(x => x.ProductGroupId == id)
                .Where(productGroupProduct => !productGroupProduct.Product.IsDeleted)
                .Where(productGroupProduct => productGroupProduct.IsActive && productGroupProduct.ForceActive ||  productGroupProduct.IsActive && productGroupProduct.Product.InSale)
                .OrderBy(t => t.Priority)
                .Select(productGroupProduct => new MDesktopProduct(
                        productGroupProduct.ProductId,
                        productGroupProduct.TitleRu,
                        productGroupProduct.Price,
                        productGroupProduct.Priority,
                        productGroupProduct.IsActive,
                        productGroupProduct.Product.IsCombo,
                        productGroupProduct.Product.IsCatchWeight,
                        productGroupProduct.Product.ProductCategoryId,
                        productGroupProduct.Product.BarCodePrinterId,
                        productGroupProduct.Product.BarCode,
                        productGroupProduct.Product.Icps,
                        productGroupProduct.Product.UseInServicePercentage,
                        productGroupProduct.Product.UseLabel,
                        productGroupProduct.Product.ProductPhotos.Any() ? url + productGroupProduct.Product.ProductPhotos.First().PhotoPath : null
                    
                )).ToListAsync();

            var favouriteProducts = await GetFavouriteProducts();

            return new DesktopMenu(categories, products, favouriteProducts);
        }

        /// <summary>
        /// Builds the kiosk menu from the product group referenced by the first kiosk UI setting
        /// row, with Russian, English and Uzbek texts.
        /// </summary>
        public async Task<KioskMenu> GetKioskMenu()
        {
            var productGroup = await _dbContext.KioskUISetting.Select(t => t.ProductGroup).FirstOrDefaultAsync();
            // With no setting, no group, or a deleted or inactive group, the result is an empty
            // menu with an empty hash, and no further queries run.
            if (productGroup == null || productGroup.IsDeleted || !productGroup.IsActive)
            {
                return new KioskMenu("",
                    Enumerable.Empty<ProductKioskDto>().ToList(),
                    Enumerable.Empty<ProductCategoryKioskDto>().ToList());
            }

            var url = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}";
            // This product id is left out of the kiosk product list.
            var packageProduct = await _dbContext.KioskProductPackageSetting.Select(t => t.ProductBagId).FirstOrDefaultAsync();
            
            
            // These queries are only composed here; they run when ToListAsync is called below.
            var productGroupProductQuery = _dbContext.ProductGroupItems.Where(t => t.ProductGroupId == productGroup.Id);
            var productCategoryGroupItemQuery = _dbContext.ProductCategoryGroupItems.Where(t => t.ProductGroupId == productGroup.Id);
            // A product must be active in the group, on sale, not deleted and linked to a category
            // group item. Its ProductCategoryId is that group item's id, which matches the
            // category Id set from the group item below.
            var products = await productGroupProductQuery.Where(f => f.IsActive)
                .Where(f => f.Product.InSale && !f.Product.IsDeleted)
                .Where(f => f.ProductCategoryGroupItemId != null)
                .Where(f => f.ProductId != packageProduct)
                .OrderBy(t => t.Priority)
                .Select(f => new ProductKioskDto
                {
                    DescriptionRu = f.DescriptionRu,
                    Id = f.Product.Id,
                    Image = f.Product.ProductPhotos.Any() ? url + f.Product.ProductPhotos.First().PhotoPath : null,
                    Price = f.Price,
                    Priority = f.Priority,
                    TitleRu = f.TitleRu,
                    TitleEn = f.TitleEn,
                    DescriptionEn = f.DescriptionEn,
                    DescriptionUz = f.DescriptionUz,
                    TitleUz = f.TitleUz,
                    ProductCategoryId = f.ProductCategoryGroupItemId.Value,
                    Measure = f.Product.Measure,
                    MeasureUnit = (int) f.Product.MeasureUnit
                }).ToListAsync();

            // Category ids are group item ids, so products and categories link through the group
            // items, not through the base categories.
            var categories = await productCategoryGroupItemQuery
                .Where(t => !t.Category.IsDeleted && t.Category.InSale)
                .OrderBy(t => t.Priority)
                .Select(f => new ProductCategoryKioskDto
                {
                    Id = f.Id,
                    Image = string.IsNullOrWhiteSpace(f.Category.Image) ? null : url + f.Category.Image,
                    Priority = f.Priority,
                    TitleEn = f.TitleEn,
                    TitleRu = f.TitleRu,
                    TitleUz = f.TitleUz
                }).ToListAsync();

            // Runs in memory after both queries. For example, if categories 5 and 7 are loaded but
            // products only reference 5, only category 5 is returned.
            categories = categories.Where(t => products.Where(z => z.ProductCategoryId == t.Id).Count() > 0).ToList();

            // The group's Hash is passed to the kiosk menu along with both lists.
            return new KioskMenu(productGroup.Hash, products, categories);
        }

        /// <summary>
        /// Loads favourites that are not deleted and whose product is not deleted, is on sale and
        /// belongs to a category that is on sale, sorted by the favourite's own Priority.
        /// </summary>
        private async Task<IEnumerable<MDesktopProduct>> GetFavouriteProducts()
        {
            var url = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}";

            var favoriteProducts = await _dbContext.FavoriteProducts
                .Where(t => !t.IsDeleted)
                .Where(t => !t.Product.IsDeleted)
                .Where(t => t.Product.InSale)
                .Where(t => t.Product.ProductCategory.InSale)
                .OrderBy(t => t.Priority)
                .Select(fp => new MDesktopProduct(
                    fp.ProductId,
                    fp.Product.Title,
                    fp.Product.Price,
                    fp.Priority,
                    fp.Product.InSale,
                    fp.Product.IsCombo,
                    fp.Product.IsCatchWeight,
                    fp.Product.ProductCategoryId,
                    fp.Product.BarCodePrinterId,
                    fp.Product.BarCode,
                    fp.Product.Icps,
                    fp.Product.UseInServicePercentage,
                    fp.Product.UseLabel,
                    fp.Product.ProductPhotos.Any() ? url + fp.Product.ProductPhotos.First().PhotoPath : null
                    
                )).ToListAsync();

            return favoriteProducts;
        }
    }
}
