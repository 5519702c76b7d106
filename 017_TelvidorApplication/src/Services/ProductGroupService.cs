/*
 * Manages product groups, each holding its own per-group copy of catalogue categories
 * (ProductCategoryGroupItems) and products (ProductGroupItems) with separate titles, descriptions,
 * prices, priorities and active flags. Every method works through the one injected database
 * context: it loads the rows it needs, changes the tracked entities and saves at its end, except
 * Duplicate, which saves twice. Initialize fills a group with a row for each non-deleted category
 * and product, GetGroupMenuDto reads the rows back, and HandleProductGroupItem or
 * UpdateProductGroupItem write edits back. Those two methods replace the group's Hash with a new
 * GUID string when content changes; UpdateProductCategoryGroup and UpdateProductGroupCategoryPrice
 * leave Hash untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class ProductGroupService : IProductGroupService
    {
        /// <summary>
        /// Shared by all methods. Entities loaded here stay tracked, so assigning their properties
        /// and then calling SaveChangesAsync is how every update reaches the database.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public ProductGroupService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        
        /// <summary>
        /// Inserts a group with a fresh GUID Hash. The DTO's Id is ignored here; Update uses it
        /// instead.
        /// </summary>
        public async Task Create(RequestProductGroupDto requestProductGroupDto)
        {
            var productGroup = new ProductGroup
            {
                Hash = Guid.NewGuid().ToString(),
                IsActive = requestProductGroupDto.IsActive,
                Title = requestProductGroupDto.Title,
                CanBeUsedInOrder = requestProductGroupDto.CanBeUsedInOrder
            };
            _dbContext.ProductGroups.Add(productGroup);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Copies IsActive, Title and CanBeUsedInOrder onto the group with the DTO's Id. It leaves
        /// Hash and the group's rows unchanged.
        /// </summary>
        public async Task Update(RequestProductGroupDto requestProductGroupDto)
        {
            var productGroup = await _dbContext.ProductGroups.FirstOrDefaultAsync(t => t.Id == requestProductGroupDto.Id);
            productGroup.IsActive = requestProductGroupDto.IsActive;
            productGroup.Title = requestProductGroupDto.Title;
            productGroup.CanBeUsedInOrder = requestProductGroupDto.CanBeUsedInOrder;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Upserts the group's category rows and product rows from the menu DTO in one save. It
        /// reports whether any KioskUISetting references the group and whether anything changed.
        /// FirstAsync throws when no group has this id, so nothing is written for an unknown id.
        /// </summary>
        public async Task<ProductGroupItemHandledDto> HandleProductGroupItem(int id, ProductGroupMenuDto productGroupMenuDto)
        {
            var productGroup = await _dbContext.ProductGroups.FirstAsync(t => t.Id == id);

            var menuChanged = false;
            foreach (var categoryGroupItemDto in productGroupMenuDto.Categories)
            {
                // A category row is identified by the pair (CategoryId, group id), not by the
                // DTO's Id. Posting a category already in the group updates that row instead of
                // adding a second one.
                var groupItem = await _dbContext.ProductCategoryGroupItems.FirstOrDefaultAsync(t =>
                    t.CategoryId == categoryGroupItemDto.CategoryId && t.ProductGroupId == id);
                if (groupItem == null)
                {
                    groupItem = new ProductCategoryGroupItem();
                }

                // Values are assigned before the state check below. Entry runs change detection on
                // a tracked row, so it reports Modified only when at least one assigned value
                // differs from the loaded one.
                groupItem.CategoryId = categoryGroupItemDto.CategoryId;
                groupItem.ProductGroupId = id;
                groupItem.TitleEn = categoryGroupItemDto.TitleEn;
                groupItem.TitleRu = categoryGroupItemDto.TitleRu;
                groupItem.TitleUz = categoryGroupItemDto.TitleUz;
                groupItem.ForceActive = categoryGroupItemDto.ForceActive;
                groupItem.IsActive = categoryGroupItemDto.IsActive;
                groupItem.ParentCategoryId = categoryGroupItemDto.ParentCategoryId;
                groupItem.Priority = categoryGroupItemDto.Priority;

                // Newly added category rows, and existing rows whose values were edited, set
                // menuChanged.
                if (groupItem.Id == 0)
                {
                    // A new row has Id 0 until SaveChangesAsync. Adding it here is what makes the
                    // insert happen.
                    _dbContext.ProductCategoryGroupItems.Add(groupItem);
                    menuChanged = true;
                }
                else if (_dbContext.Entry(groupItem).State == EntityState.Modified)
                {
                    menuChanged = true;
                }
            }
            
            foreach (var productGroupItemDto in productGroupMenuDto.Products)
            {
                // Product rows are matched by (ProductId, group id), the same way category rows
                // are matched above.
                var productGroupItem = await _dbContext.ProductGroupItems.FirstOrDefaultAsync(x =>
                    x.ProductId == productGroupItemDto.ProductId && x.ProductGroupId == id);
                var product = await _dbContext.Products.FindAsync(productGroupItemDto.ProductId);
                // A deleted product is skipped only when the group has no row for it yet. An
                // existing row for a deleted product is still updated from the DTO.
                if (product.IsDeleted && productGroupItem == null)
                {
                    continue;
                }
                
                if (productGroupItem == null)
                {
                    productGroupItem = new ProductGroupItem();
                }

                // Unchanged rows are skipped, so they neither count as a change nor get rewritten.
                // For a new row, the comparison is against default values, so a DTO that matches
                // all defaults adds no row.
                if (IsGroupItemEqual(productGroupItem, productGroupItemDto))
                {
                    continue;
                }
                
                productGroupItem.DescriptionEn = productGroupItemDto.DescriptionEn;
                productGroupItem.DescriptionRu = productGroupItemDto.DescriptionRu;
                productGroupItem.DescriptionUz = productGroupItemDto.DescriptionUz;
                productGroupItem.TitleRu = productGroupItemDto.TitleRu;
                productGroupItem.TitleEn = productGroupItemDto.TitleEn;
                productGroupItem.TitleUz = productGroupItemDto.TitleUz;
                productGroupItem.Price = productGroupItemDto.Price;
                productGroupItem.SynchronizeWithCurrentProduct = productGroupItemDto.SynchronizeWithCurrentProduct;
                productGroupItem.IsActive = productGroupItemDto.IsActive;
                productGroupItem.ProductId = productGroupItemDto.ProductId;
                productGroupItem.Priority = productGroupItemDto.Priority;
                productGroupItem.ProductCategoryGroupItemId = productGroupItemDto.ProductCategoryGroupItemId;
                productGroupItem.ForceActive = productGroupItemDto.ForceActive;
                // The group id comes from the method argument, never from the DTO. Rows posted for
                // another group are therefore written into this one.
                productGroupItem.ProductGroupId = id;

                if (productGroupItem.Id == 0)
                {
                    _dbContext.Add(productGroupItem);
                }

                // Reached only for new rows or rows that differ from the DTO, which is what the
                // equality check above filters.
                menuChanged = true;
            }

            if (menuChanged)
            {
                // A new GUID gives the group a Hash different from any earlier one whenever a
                // category or product row was added or changed.
                productGroup.Hash = Guid.NewGuid().ToString();
            }

            await _dbContext.SaveChangesAsync();

            // The KioskUISetting check runs after the save, as a separate query; it reads only
            // whether any setting points to this group.
            return new ProductGroupItemHandledDto(await _dbContext.KioskUISetting.AnyAsync(t => t.ProductGroupId == id), menuChanged);
        }

        /// <summary>
        /// Relinks each product row of the group to the group's category row for the product's own
        /// ProductCategoryId. Example: a product in category 7 gets the Id of the row with
        /// CategoryId 7 in this group.
        /// </summary>
        public async Task<Result> SetProductCategoryIdAsOriginalInProductGroup(int productGroupId)
        {
            if (await _dbContext.ProductGroups.FindAsync(productGroupId) == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // Include loads Product, because its ProductCategoryId is read in the loop below.
            var entities = await _dbContext.ProductGroupItems.Where(t => t.ProductGroupId == productGroupId).Include(t => t.Product).ToListAsync();
            foreach (var productGroupItem in entities)
            {
                var productCategoryGroupItem = await _dbContext.ProductCategoryGroupItems.FirstOrDefaultAsync(t => t.CategoryId == productGroupItem.Product.ProductCategoryId && t.ProductGroupId == productGroupId);
                // If the group has no category row for the product's category, the item keeps its
                // current link. There is one lookup query per item.
                if (productCategoryGroupItem != null)
                {
                    productGroupItem.ProductCategoryGroupItemId = productCategoryGroupItem.Id;
                }
            }
            
            await _dbContext.SaveChangesAsync();
            
            return Result.Success;
        }

        /// <summary>
        /// Compares the twelve editable fields a DTO can change. ProductId and ProductGroupId are
        /// not compared, so a DTO that differs only in ProductId counts as equal.
        /// </summary>
        private bool IsGroupItemEqual(ProductGroupItem productGroupItem, ProductGroupItemDto productGroupItemDto)
        {
            return productGroupItem.TitleRu == productGroupItemDto.TitleRu &&
                                   productGroupItem.TitleUz == productGroupItemDto.TitleUz &&
                                   productGroupItem.TitleEn == productGroupItemDto.TitleEn && 
                                   productGroupItem.DescriptionRu == productGroupItemDto.DescriptionRu &&
                                   productGroupItem.DescriptionUz == productGroupItemDto.DescriptionUz &&
                                   productGroupItem.DescriptionEn == productGroupItemDto.DescriptionEn && 
                                   productGroupItem.Price == productGroupItemDto.Price &&
                                   productGroupItem.IsActive == productGroupItemDto.IsActive &&
                                   productGroupItem.Priority == productGroupItemDto.Priority &&
                                   productGroupItem.ProductCategoryGroupItemId == productGroupItemDto.ProductCategoryGroupItemId &&
                                   productGroupItem.ForceActive == productGroupItemDto.ForceActive &&
                                   productGroupItem.SynchronizeWithCurrentProduct == productGroupItemDto.SynchronizeWithCurrentProduct;
        }

        /// <summary>
        /// Builds the editor view of a group: its title, its product rows with the catalogue
        /// product's own price and title alongside, and its category rows. Rows whose product or
        /// category is soft-deleted are left out, but they stay in the database.
        /// </summary>
        public async Task<ProductGroupMenuDto> GetGroupMenuDto(int id)
        {
            var productGroup = await _dbContext.ProductGroups.FindAsync(id);
            var productGroupItems = await _dbContext.ProductGroupItems
                .Where(x => !x.Product.IsDeleted)
                .Where(x => x.ProductGroupId == id).Select(x => new ProductGroupItemDto
                {
                    SynchronizeWithCurrentProduct =  x.SynchronizeWithCurrentProduct,
                    DescriptionEn = x.DescriptionEn,
                    DescriptionRu = x.DescriptionRu,
                    DescriptionUz = x.DescriptionUz,
                    Id = x.Id,
                    IsActive = x.IsActive,
                    Price = x.Price,
                    ProductGroupId = x.ProductGroupId,
                    ProductId = x.ProductId,
                    TitleEn = x.TitleEn,
                    TitleRu = x.TitleRu,
                    TitleUz = x.TitleUz,
                    Priority = x.Priority,
                    ProductCategoryGroupItemId = x.ProductCategoryGroupItemId,
                    ProductPrice = x.Product.Price,
                    ProductTitle = x.Product.Title,
                    ForceActive = x.ForceActive
                }).ToListAsync();
            // ParentTitle becomes an empty string when the row has no parent category. Otherwise
            // it is the parent catalogue category's Title, not the parent row's override titles.
            var productCategoryGroupItems = await _dbContext.ProductCategoryGroupItems
                    .Where(x => !x.Category.IsDeleted)
                    .Where(x => x.ProductGroupId == id).Select(x => new ProductCategoryGroupItemDto()
                {
                    ProductGroupId = x.ProductGroupId,
                    CategoryId = x.CategoryId,
                    Id = x.Id,
                    TitleEn = x.TitleEn,
                    TitleRu = x.TitleRu,
                    TitleUz = x.TitleUz,
                    Priority = x.Priority,
                    ForceActive = x.ForceActive,
                    IsActive = x.IsActive,
                    ParentCategoryId = x.ParentCategoryId,
                    ParentTitle = x.ParentCategoryId != null ? x.ParentCategory.Title : ""
                }).ToListAsync();

            // Uses the group entity found by FindAsync, so the group's IsDeleted flag is not
            // checked here.
            return new ProductGroupMenuDto(productGroup.Title, productGroupItems, productCategoryGroupItems);
        }

        /// <summary>
        /// Returns all category rows of the group. Unlike GetGroupMenuDto, this does not filter out
        /// rows whose category is deleted.
        /// </summary>
        public async Task<IEnumerable<ProductCategoryGroupItemDto>> GetProductGroupCategories(int id)
        {
            return await _dbContext.ProductCategoryGroupItems.Where(x => x.ProductGroupId == id)
                .Select(x => new ProductCategoryGroupItemDto
                {
                    ProductGroupId = x.ProductGroupId,
                    CategoryId = x.CategoryId,
                    Id = x.Id,
                    TitleEn = x.TitleEn,
                    TitleRu = x.TitleRu,
                    TitleUz = x.TitleUz,
                    Priority = x.Priority,
                    ForceActive = x.ForceActive,
                    IsActive = x.IsActive,
                    ParentCategoryId = x.ParentCategoryId,
                    ParentTitle = x.ParentCategoryId != null ? x.ParentCategory.Title : ""
                }).ToListAsync();
        }
        
        /// <summary>
        /// Only groups that are active, allowed in orders and not soft-deleted are returned, each
        /// as its Id and Title.
        /// </summary>
        public async Task<IEnumerable<ProductGroupInOrderDto>> GetProductGroupsUsedInOrders()
        {
            return await _dbContext.ProductGroups
                .Where(t => t.IsActive)
                .Where(t => t.CanBeUsedInOrder)
                .Where(t => !t.IsDeleted)
                .Select(t => new ProductGroupInOrderDto(t.Id, t.Title))
                .ToListAsync();
        }

        /// <summary>
        /// Copies a group into a new active group titled "Duplicate". The copy gets a new Hash and
        /// default CanBeUsedInOrder. Category rows are copied with only Priority, CategoryId and
        /// titles, so IsActive, ForceActive and ParentCategoryId take default values.
        /// </summary>
        public async Task<Result> Duplicate(int productGroupId)
        {
            // ThenInclude loads each item's category row, whose CategoryId is used to find the
            // matching row in the copy.
            var productGroup = await _dbContext.ProductGroups
                .Include(f => f.ProductCategoryGroupItems)
                .Include(f => f.ProductGroupItems).ThenInclude(f => f.ProductCategoryGroupItem)
                .FirstOrDefaultAsync(f => f.Id == productGroupId);
            if (productGroup == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            var newProductGroup = new ProductGroup()
            {
                Title = "Duplicate",
                IsActive = true,
                Hash = Guid.NewGuid().ToString(),
                ProductCategoryGroupItems = productGroup.ProductCategoryGroupItems.Select(f =>
                    new ProductCategoryGroupItem()
                    {
                        Priority = f.Priority,
                        CategoryId = f.CategoryId,
                        TitleEn = f.TitleEn,
                        TitleRu = f.TitleRu,
                        TitleUz = f.TitleUz
                    }).ToArray()
            };
            
            // This first save assigns database ids to the new group and its category rows. Without
            // it, newProductGroup.Id and groupItem.Id would still be 0 in the loop below.
            _dbContext.ProductGroups.Add(newProductGroup);
            await _dbContext.SaveChangesAsync();
            
            // Items without a category link are not copied. If the second save fails, the new
            // group and its category rows remain saved without items.
            foreach (var item in productGroup.ProductGroupItems.Where(f => f.ProductCategoryGroupItemId != null))
            {
                var groupItem =
                    newProductGroup.ProductCategoryGroupItems.FirstOrDefault(t =>
                        t.CategoryId == item.ProductCategoryGroupItem.CategoryId);
                // The copy is a new entity built from the source item, so the original variant
                // keeps its own rows. The explicit foreign-key assignments tie the copy to the new
                // variant.
                // This throws if the new variant has no category row with the same CategoryId.
                // That can happen when the source variant has two category rows for one
                // CategoryId, or when the item's category row belongs to a different variant.
                var newItem = new ProductGroupItem()
                {
                    DescriptionEn = item.DescriptionEn,
                    DescriptionRu = item.DescriptionRu,
                    DescriptionUz = item.DescriptionUz,
                    TitleRu = item.TitleRu,
                    TitleEn = item.TitleEn,
                    TitleUz = item.TitleUz,
                    Price = item.Price,
                    SynchronizeWithCurrentProduct = item.SynchronizeWithCurrentProduct,
                    IsActive = item.IsActive,
                    ForceActive = item.ForceActive,
                    ProductId = item.ProductId,
                    Priority = item.Priority,
                    ProductGroupId = newProductGroup.Id,
                    ProductCategoryGroupItemId = groupItem.Id
                };
                _dbContext.ProductGroupItems.Add(newItem);
            }
            
            // Saves all copied items together.
            await _dbContext.SaveChangesAsync();
            
            return Result.Success;
        }

        /// <summary>
        /// Adds a row for each non-deleted catalogue category and product that the group lacks,
        /// leaving existing rows as they are, and returns the refreshed menu. Running it again adds
        /// only rows for categories or products created since the last run.
        /// </summary>
        public async Task<Result<ProductGroupMenuDto>> Initialize(int productGroupId)
        {
            var productGroup = await _dbContext.ProductGroups.FirstOrDefaultAsync(t => t.Id == productGroupId);
            if (productGroup == null)
            {
                return Result<ProductGroupMenuDto>.CreateFail(Constants.EntityNotFound);
            }

            // AsNoTracking is used because these rows are only read and copied from, never
            // changed.
            var categories = await _dbContext.ProductCategories
                .AsNoTracking()
                .Where(t => !t.IsDeleted).ToListAsync();
            foreach (var category in categories)
            {
                var productCategoryGroupNotExists = await _dbContext.ProductCategoryGroupItems.AnyAsync(t => t.CategoryId == category.Id && t.ProductGroupId == productGroupId);
                // Despite its name, the variable is true when a row already exists; a row is added
                // only when it is false.
                if (!productCategoryGroupNotExists)
                {
                    // Only the Russian title is filled from the catalogue. The row starts active
                    // exactly when the category is InSale.
                    var item = new ProductCategoryGroupItem()
                    {
                        CategoryId = category.Id,
                        Priority = category.Priority,
                        TitleRu = category.Title,
                        ProductGroupId = productGroupId,
                        IsActive = category.InSale,
                        ParentCategoryId = category.ParentCategoryId
                    };
                    _dbContext.ProductCategoryGroupItems.Add(item);
                }
            }

            // Only the columns copied into new rows are projected.
            var products = await _dbContext.Products
                .AsNoTracking()
                .Where(t => !t.IsDeleted)
                .Select(t => new {t.Id, t.Title, t.Priority, t.Description
                    
                    , t.InSale
                    , t.Price}).ToListAsync();
            foreach (var product in products)
            {
                var productGroupItemNotExists =
                    await _dbContext.ProductGroupItems.AnyAsync(t =>
                        t.ProductId == product.Id && t.ProductGroupId == productGroupId);
                if (!productGroupItemNotExists)
                {
                    // New rows start with SynchronizeWithCurrentProduct set to true and the
                    // catalogue price. Only the Russian title and description are filled.
                    var productGroupItem = new ProductGroupItem()
                    {
                        DescriptionRu = product.Description,
                        Priority = product.Priority,
                        TitleRu = product.Title,
                        ProductGroupId = productGroupId,
                        IsActive = product.InSale,
                        Price = product.Price,
                        ProductId = product.Id,
                        SynchronizeWithCurrentProduct = true
                    };
                    _dbContext.ProductGroupItems.Add(productGroupItem);
                }
            }

            await _dbContext.SaveChangesAsync();

            // The menu is read after the save, so newly added rows appear in it.
            return Result<ProductGroupMenuDto>.CreateSuccess(await GetGroupMenuDto(productGroupId));
        }

        /// <summary>
        /// Overwrites every editable field of one category row, found by its own Id. Hash is not
        /// changed, and CategoryId can be pointed at a different category.
        /// </summary>
        public async Task<Result> UpdateProductCategoryGroup(ProductCategoryGroupItemDto productCategoryGroupItemDto)
        {
            var productCategoryGroupItem = await _dbContext.ProductCategoryGroupItems.FirstOrDefaultAsync(t => t.Id == productCategoryGroupItemDto.Id);
            if (productCategoryGroupItem == null)
            {
                return Result<ProductGroupMenuDto>.CreateFail(Constants.EntityNotFound);
            }

            productCategoryGroupItem.CategoryId = productCategoryGroupItemDto.CategoryId;
            productCategoryGroupItem.TitleEn = productCategoryGroupItemDto.TitleEn;
            productCategoryGroupItem.TitleRu = productCategoryGroupItemDto.TitleRu;
            productCategoryGroupItem.TitleUz = productCategoryGroupItemDto.TitleUz;
            productCategoryGroupItem.Priority = productCategoryGroupItemDto.Priority;
            productCategoryGroupItem.IsActive = productCategoryGroupItemDto.IsActive;
            productCategoryGroupItem.ForceActive = productCategoryGroupItemDto.ForceActive;
            productCategoryGroupItem.ParentCategoryId = productCategoryGroupItemDto.ParentCategoryId;
            await _dbContext.SaveChangesAsync();
            
            return Result.Success;
        }

        /// <summary>
        /// Updates one product row by Id. Returns (false, false) without saving when nothing
        /// differs; otherwise it saves, replaces the group's Hash and returns the kiosk-setting
        /// check with true.
        /// </summary>
        public async Task<Result<ProductGroupItemHandledDto>> UpdateProductGroupItem(ProductGroupItemDto productGroupItemDto)
        {
            var productGroupItem = await _dbContext.ProductGroupItems.FirstOrDefaultAsync(t => t.Id == productGroupItemDto.Id);
            if (productGroupItem == null)
            {
                return Result<ProductGroupItemHandledDto>.CreateFail(Constants.EntityNotFound);
            }

            if (IsGroupItemEqual(productGroupItem, productGroupItemDto))
            {
                return Result<ProductGroupItemHandledDto>.CreateSuccess(new ProductGroupItemHandledDto(false, false));
            }
            
            productGroupItem.DescriptionEn = productGroupItemDto.DescriptionEn;
            productGroupItem.DescriptionRu = productGroupItemDto.DescriptionRu;
            productGroupItem.DescriptionUz = productGroupItemDto.DescriptionUz;
            productGroupItem.TitleRu = productGroupItemDto.TitleRu;
            productGroupItem.TitleEn = productGroupItemDto.TitleEn;
            productGroupItem.TitleUz = productGroupItemDto.TitleUz;
            productGroupItem.Price = productGroupItemDto.Price;
            productGroupItem.SynchronizeWithCurrentProduct = productGroupItemDto.SynchronizeWithCurrentProduct;
            productGroupItem.IsActive = productGroupItemDto.IsActive;
            productGroupItem.ForceActive = productGroupItemDto.ForceActive;
            productGroupItem.ProductId = productGroupItemDto.ProductId;
            productGroupItem.Priority = productGroupItemDto.Priority;
            productGroupItem.ProductCategoryGroupItemId = productGroupItemDto.ProductCategoryGroupItemId;

            // The group whose Hash changes is taken from the DTO's ProductGroupId, not from the
            // stored item's own group id.
            var productGroup = await _dbContext.ProductGroups.FirstOrDefaultAsync(t => t.Id == productGroupItemDto.ProductGroupId);
            productGroup.Hash = Guid.NewGuid().ToString();
            await _dbContext.SaveChangesAsync();
            
            // The kiosk-setting check runs after the save, in a separate query.
            return Result<ProductGroupItemHandledDto>.CreateSuccess(new ProductGroupItemHandledDto(await _dbContext.KioskUISetting.AnyAsync(t => t.ProductGroupId == productGroup.Id), true));
        }

        public async Task<Result> UpdateProductGroupCategoryPrice(UpdateProductGroupCategoryPriceDto updateProductGroupCategoryPriceDto)
        {
            // The lookup is by the category row's own Id.
            var productGroupItem = await _dbContext.ProductCategoryGroupItems.FirstOrDefaultAsync(f => f.Id == updateProductGroupCategoryPriceDto.ProductGroupCategoryId);
            if (productGroupItem == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }

            // Items are matched by ProductCategoryGroupItemId against the same category row Id
            // that was looked up above.
            var productGroupItems = await _dbContext.ProductGroupItems.Where(t => t.ProductCategoryGroupItemId == updateProductGroupCategoryPriceDto.ProductGroupCategoryId).Include(t => t.Product).ToListAsync();
            // The loop variable holds a product row, not a group. Include(Product) above supplies
            // the catalogue price each new price is based on.
            foreach (var productGroup in productGroupItems)
            {
                // The new price is the catalogue price plus Percent percent of it. Example:
                // Percent 10 and catalogue price 200 give 10 * 200 / 100 + 200 = 220; Percent -25
                // on 200 gives 150. The row's previous price is ignored.
                productGroup.Price = updateProductGroupCategoryPriceDto.Percent * productGroup.Product.Price / 100 +
                                     productGroup.Product.Price;
            }

            // The group's Hash is not replaced after this bulk price change.
            await _dbContext.SaveChangesAsync();
            
            return Result.Success;
        }

        /// <summary>
        /// Soft delete: the group only gets IsDeleted set. Its rows remain, and
        /// GetProductGroupsUsedInOrders stops listing it.
        /// </summary>
        public async Task<Result> DeleteProductGroup(int productGroupId)
        {
            var productGroup = await _dbContext.ProductGroups.FirstOrDefaultAsync(t => t.Id == productGroupId);
            if (productGroup == null)
            {
                return Result.CreateFail(Constants.EntityNotFound);
            }
            
            productGroup.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            
            return Result.Success;
        }
    }
}
