/*
 * Reads and writes a four-level marketplace menu: groups contain categories, categories contain
 * products, products contain modifier groups, and modifier groups contain modifiers. Every level
 * is soft-deleted through an IsDeleted flag, and each read query filters on that flag. Rows in the
 * catalog Products table are reached through ProductId links. Each write method commits its own
 * SaveChangesAsync on the one shared context. Export flattens a group into a tree keyed by catalog
 * ArticulId, import rebuilds a new group from such a tree, and Duplicate deep-copies an existing
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class MarketPlacePositionService : IMarketPlacePositionService
    {
        /// <summary>
        /// Single context used by every query and save; since each method saves on its own, a
        /// caller running two methods gets two separate commits.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public MarketPlacePositionService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<IEnumerable<GetProductDto>> GetModifierRelatedProducts()
        {
            // Grouping on ProductId plus the product title turns modifier rows into distinct
            // catalog products: three live modifiers pointing at product 7 give one entry for 7.
            // Only the modifier's own IsDeleted flag is checked, not its group's or product's.
            return await _dbContext.MarketPlaceModifiers.Where(t => !t.IsDeleted).GroupBy(t => new { t.ProductId, t.Product.Title }).Select(t => new GetProductDto{Id = t.Key.ProductId,Title = t.Key.Title}).ToListAsync();
        }

        public async Task<IEnumerable<MPGroupDto>> GetAllGroups()
        {
            // The filter leaves only live rows, so the IsDeleted copied into each DTO is always
            // false here.
            return await _dbContext.MarketPlaceGroups.Where(t=>!t.IsDeleted)
                .Select(t => new MPGroupDto
                {
                    Id = t.Id, IsDeleted = t.IsDeleted, Title = t.Title,LastSyncedAt =t.LastSyncedAt
                }).ToListAsync();
        }

        public async Task<IEnumerable<MPCategoryDto>> GetAllCategories()
        {
            // Returns categories of every group; GetCategories below is the same projection
            // restricted to one group.
            return await _dbContext.MarketPlaceCategories.Where(t=>!t.IsDeleted)
                .Select(t => new MPCategoryDto
                {
                    Id = t.Id,
                    Title = t.Title,
                    InSale = t.InSale,
                    MarketPlaceGroupId = t.MarketPlaceGroupId,
                    Priority = t.Priority
                }).ToListAsync();
        }

        public async Task<IEnumerable<MPCategoryDto>> GetCategories(int marketPlaceId)
        {
            // The marketPlaceId argument is matched against MarketPlaceGroupId, so it is a
            // marketplace group id, not a category id.
            return await _dbContext.MarketPlaceCategories.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceGroupId==marketPlaceId)
                .Select(t => new MPCategoryDto
                {
                    Id = t.Id,
                    Title = t.Title,
                    InSale = t.InSale,
                    MarketPlaceGroupId = t.MarketPlaceGroupId,
                    Priority = t.Priority
                }).ToListAsync();
        }

        public async Task<IEnumerable<MPProductDto>> GetAllProducts()
        {
            // Category is flattened to its title by the projection, which the query provider turns
            // into a join instead of loading the category entity.
            return await _dbContext.MarketPlaceProducts.Where(t=>!t.IsDeleted).Select(t => new MPProductDto
            {Id = t.Id,
                Title = t.Title,
                InSale = t.InSale,
                Priority = t.Priority,
                Category = t.MarketPlaceCategory.Title,
                CategoryId = t.MarketPlaceCategoryId,
                IsComboOrIsParent = t.IsComboOrIsParent,
                Price = t.Price,
                ProductId = t.ProductId
            }).ToListAsync();
        }
        public async Task<IEnumerable<MPProductDto>> GetProducts(int marketPlaceId)
        {
            // Products have no direct group id, so the filter reaches the group through the owning
            // category's MarketPlaceGroupId.
            return await _dbContext.MarketPlaceProducts.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceCategory.MarketPlaceGroupId==marketPlaceId).Select(t => new MPProductDto
            {Id = t.Id,
                Title = t.Title,
                InSale = t.InSale,
                Priority = t.Priority,
                Category = t.MarketPlaceCategory.Title,
                CategoryId = t.MarketPlaceCategoryId,
                IsComboOrIsParent = t.IsComboOrIsParent,
                Price = t.Price,
                ProductId = t.ProductId
            }).ToListAsync();
        }

        /// <summary>
        /// Lists one group's products that carry no live modifier group, optionally keeping one
        /// extra product. For example, with exceptMeId 5, product 5 is returned even if it already
        /// has modifier groups, while every other product with live groups is left out.
        /// </summary>
        public async Task<IEnumerable<MPProductDto>> GetModifierProductWithEmptyGroup(int marketPlaceId,
            int exceptMeId)
        {
            // && binds tighter than ||, so this reads as: no live modifier groups, OR (exceptMeId
            // > 0 AND the product is exceptMeId itself). With exceptMeId 0 only
            // the first part applies.
            return await _dbContext.MarketPlaceProducts.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceCategory.MarketPlaceGroupId==marketPlaceId).Where(t=>!t.MarketPlaceModifierGroups.Any(t=>!t.IsDeleted) || exceptMeId>0
                                                                                                                                          && t.Id==exceptMeId).Select(t => new MPProductDto
            {Id = t.Id,
                Title = t.Title,
                InSale = t.InSale,
                Priority = t.Priority,
                Category = t.MarketPlaceCategory.Title,
                CategoryId = t.MarketPlaceCategoryId,
                IsComboOrIsParent = t.IsComboOrIsParent,
                Price = t.Price,
                ProductId = t.ProductId
            }).ToListAsync();
        }

        public async Task<IEnumerable<MPProductModifierGroupDto>> GetAllModifierGroups()
        {
            // Each modifier group is shown with the title of the product it hangs on, taken from
            // the MarketPlaceProduct navigation.
            return await _dbContext.MarketPlaceModifierGroups.Where(t=>!t.IsDeleted).Select(t => new MPProductModifierGroupDto
            {
                Id = t.Id,
                Title = t.Title,
                Priority = t.Priority,
                MarketPlaceProduct = t.MarketPlaceProduct.Title,
                MarketPlaceProductId = t.MarketPlaceProductId
            }).ToListAsync();
        }

        public async Task<IEnumerable<MPProductModifierGroupDto>> GetModifierGroups(int marketPlaceId)
        {
            // Scoping to a group takes two hops, modifier group to product to category, before
            // reaching MarketPlaceGroupId.
            return await _dbContext.MarketPlaceModifierGroups.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceProduct.MarketPlaceCategory.MarketPlaceGroupId==marketPlaceId).Select(t => new MPProductModifierGroupDto
            {
                Id = t.Id,
                Title = t.Title,
                Priority = t.Priority,
                MarketPlaceProduct = t.MarketPlaceProduct.Title,
                MarketPlaceProductId = t.MarketPlaceProductId
            }).ToListAsync();
        }

        /// <summary>
        /// Builds the whole editable menu of one group with four independent queries, one per
        /// level, each scoped by walking up to the group id and each checking only its own row's
        /// IsDeleted flag. The four lists are flat and linked by their id fields, so the caller has
        /// to reassemble the tree.
        /// </summary>
        public async Task<MPGroupMenu> GetGroupDetail(int id)
        {
            var category = await _dbContext.MarketPlaceCategories.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceGroupId==id).Select(t=>new MPCategoryDto{Id = t.Id, InSale = t.InSale,MarketPlaceGroupId = t.MarketPlaceGroupId,Priority = t.Priority,Title = t.Title}).ToListAsync();
            // ProductId is nullable, so the catalog product title is read only when a link exists,
            // and Product stays null otherwise.
            var products = await _dbContext.MarketPlaceProducts.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceCategory.MarketPlaceGroupId==id).Select(t=>new MPProductDto{Title = t.Title,Id = t.Id,InSale = t.InSale,IsComboOrIsParent = t.IsComboOrIsParent
            ,Price = t.Price,Priority = t.Priority,ProductId = t.ProductId,Category = t.MarketPlaceCategory.Title,Product = t.ProductId.HasValue?t.Product.Title:null,CategoryId = t.MarketPlaceCategoryId}).ToListAsync();
            var groups = await _dbContext.MarketPlaceModifierGroups.Where(t=>!t.IsDeleted)
                .Where(t=>t.MarketPlaceProduct.MarketPlaceCategory.MarketPlaceGroupId==id).Select(t=>new MPProductModifierGroupDto{Id = t.Id,MarketPlaceProductId = t.MarketPlaceProductId,Priority = t.Priority,Title = t.Title,MarketPlaceProduct = t.MarketPlaceProduct.Title}).ToListAsync();
            // GroupName joins the modifier group title with its product title in parentheses:
            // group "Sauces" on product "Burger" gives "Sauces(Burger)". CreateModifier builds the
            // same format.
            var modifiers = await _dbContext.MarketPlaceModifiers.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceModifierGroup.MarketPlaceProduct.MarketPlaceCategory.MarketPlaceGroupId==id).Select(t=>new MPProductModifierDto{Title = t.Title,Id = t.Id,MarketPlaceModifierGroupId = t.MarketPlaceModifierGroupId,Price = t.Price
                ,Priority = t.Priority,GroupName = t.MarketPlaceModifierGroup.Title+$"({t.MarketPlaceModifierGroup.MarketPlaceProduct.Title})",Product = t.Product.Title,ProductId = t.ProductId}).ToListAsync();
            // The group id is passed back alongside the lists so the result identifies which group
            // it describes.
            return new MPGroupMenu(id,category,products,groups,modifiers);
        }

        /// <summary>
        /// Creates a group, optionally pre-filled with a copy of the live catalog. The categories
        /// are attached through the navigation collection, so one SaveChangesAsync inserts the
        /// group, its categories and their products together, and the new foreign keys are filled
        /// in from the graph.
        /// </summary>
        public async Task CreateGroup(MPGroupDto mPGroupDto)
        {
            // Starts as an empty list so a group created without the copy option still has a
            // non-null Categories collection.
            var categories = new List<MarketPlaceCategory>();
            if (mPGroupDto.CreateAsCurrentMenu)
            {
                categories = await CreateMPProductsAsCurrentMenu();
            }
            // Hash is a fresh GUID string, so no two groups share one, including copies and
            // imports.
            var group = new MarketPlaceGroup { Title = mPGroupDto.Title, Hash = Guid.NewGuid().ToString(), Categories = categories };
            _dbContext.MarketPlaceGroups.Add(group);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Projects each live catalog category into a new MarketPlaceCategory holding its live
        /// products, copying title, priority, sale flag and price. The objects are built by the
        /// query, are not tracked and are not saved here; they are inserted only when CreateGroup
        /// adds the group that owns them. ProductId keeps the link back to the catalog row.
        /// </summary>
        private async Task<List<MarketPlaceCategory>> CreateMPProductsAsCurrentMenu()
        {
            return await _dbContext.ProductCategories.Where(t=>!t.IsDeleted).Select(cat => new MarketPlaceCategory()
            {
                InSale = cat.InSale,
                Priority = cat.Priority,
                Title = cat.Title,
                Products = cat.Products.Where(p=>!p.IsDeleted).Select(p => new MarketPlaceProduct()
                {
                    Title = p.Title,
                    Priority = p.Priority,
                    InSale = p.InSale,
                    Price = p.Price,
                    ProductId = p.Id
                }).ToList()
            }).ToListAsync();
        }
        /// <summary>
        /// Only the title is changed; hash, sync time and categories are left as they are.
        /// </summary>
        public async Task UpdateGroup(MPGroupDto mPGroupDto)
        {
            (await _dbContext.MarketPlaceGroups.FirstOrDefaultAsync(t => t.Id == mPGroupDto.Id)).Title =
                mPGroupDto.Title;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Flags only the group itself; its categories, products and modifiers keep their own
        /// flags.
        /// </summary>
        public async Task DeleteGroup(int id)
        { 

            (await _dbContext.MarketPlaceGroups.FirstOrDefaultAsync(t => t.Id == id)).IsDeleted = true;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// After SaveChangesAsync the entity holds its database-generated key, which is copied into
        /// the incoming DTO so the caller gets the new id back in the same object it sent.
        /// </summary>
        public async Task<MPCategoryDto> CreateCategory(MPCategoryDto mPCategoryDto)
        {
            var category = new MarketPlaceCategory
            {
                InSale = mPCategoryDto.InSale,
                MarketPlaceGroupId = mPCategoryDto.MarketPlaceGroupId,
                Priority = mPCategoryDto.Priority,
                Title = mPCategoryDto.Title
            };
            _dbContext.MarketPlaceCategories.Add(category);
            await _dbContext.SaveChangesAsync();
            mPCategoryDto.Id = category.Id;
            return mPCategoryDto;
        }

        /// <summary>
        /// MarketPlaceGroupId is not copied, so a category cannot be moved to another group through
        /// this method.
        /// </summary>
        public async Task UpdateCategory(MPCategoryDto mPCategoryDto)
        {
            var category = await _dbContext.MarketPlaceCategories.FirstOrDefaultAsync(t => t.Id == mPCategoryDto.Id);
            category.InSale = mPCategoryDto.InSale;
            category.Title = mPCategoryDto.Title;
            category.Priority = mPCategoryDto.Priority;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Soft-deletes a category together with everything beneath it. The Include/ThenInclude
        /// chain loads products, their modifier groups and their modifiers in one query, so the
        /// nested loops can reach every level and set each flag before a single save.
        /// </summary>
        public async Task DeleteCategory(int id)
        {
            var category = await _dbContext.MarketPlaceCategories.Include(t=>t.Products).ThenInclude(t=>t.MarketPlaceModifierGroups).ThenInclude(t=>t.MarketPlaceModifiers)
                .FirstOrDefaultAsync(t => t.Id == id);
            category.IsDeleted = true;
            // Children that are already flagged are flagged again; this changes nothing, since the
            // value is the same.
            foreach (var product in category.Products)
            {
                product.IsDeleted = true;
                foreach (var group in product.MarketPlaceModifierGroups)
                {
                    group.IsDeleted = true;
                    foreach (var marketPlaceModifier in group.MarketPlaceModifiers)
                    {
                        marketPlaceModifier.IsDeleted = true;   
                    }
                }
            }
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Inserts the product, then fills the DTO with the new id and display titles so the caller
        /// can show the row without reloading.
        /// </summary>
        public async Task<MPProductDto> CreateProduct(MPProductDto mPProductDto)
        {
            var product = new MarketPlaceProduct
            {
                InSale = mPProductDto.InSale,
                IsComboOrIsParent = mPProductDto.IsComboOrIsParent,
                MarketPlaceCategoryId = mPProductDto.CategoryId,
                Price = mPProductDto.Price,
                ProductId = mPProductDto.ProductId,
                Title = mPProductDto.Title,
                Priority = mPProductDto.Priority
            };
            _dbContext.MarketPlaceProducts.Add(product);
            await _dbContext.SaveChangesAsync();
            // The null-conditional leaves Product null when no catalog row matches the supplied
            // ProductId.
            mPProductDto.Product = (await _dbContext.Products.FindAsync(mPProductDto.ProductId))?.Title;
            // Read after the save, so the category title comes from the stored category.
            mPProductDto.Category = (await _dbContext.MarketPlaceCategories.FindAsync(mPProductDto.CategoryId)).Title;
            mPProductDto.Id = product.Id;
            return mPProductDto;
        }

        /// <summary>
        /// MarketPlaceCategoryId is not updated, so a product stays in its category; its catalog
        /// link (ProductId), by contrast, can be changed.
        /// </summary>
        public async Task UpdateProduct(MPProductDto mPProductDto)
        {
            var product = await _dbContext.MarketPlaceProducts.FirstOrDefaultAsync(t => t.Id == mPProductDto.Id);
            product.InSale = mPProductDto.InSale;
            product.IsComboOrIsParent = mPProductDto.IsComboOrIsParent;
            product.Price = mPProductDto.Price;
            product.ProductId = mPProductDto.ProductId;
            product.Title = mPProductDto.Title;
            product.Priority = mPProductDto.Priority;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Flags only the product; its modifier groups and modifiers keep their own flags.
        /// </summary>
        public async Task DeleteProduct(int id)
        {
            (await _dbContext.MarketPlaceProducts.FirstOrDefaultAsync(t => t.Id == id)).IsDeleted = true;
            await _dbContext.SaveChangesAsync();
        }

        public async Task<MPProductModifierGroupDto> CreateModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto)
        {
            var group = new MarketPlaceModifierGroup
            {
                MarketPlaceProductId = mPProductModifierGroupDto.MarketPlaceProductId,
                Priority = mPProductModifierGroupDto.Priority,
                Title = mPProductModifierGroupDto.Title
            };
            _dbContext.MarketPlaceModifierGroups.Add(group);
            await _dbContext.SaveChangesAsync();
            mPProductModifierGroupDto.Id = group.Id;
            // The product title is looked up after the insert so the returned DTO matches what the
            // read queries show.
            mPProductModifierGroupDto.MarketPlaceProduct = (await _dbContext.MarketPlaceProducts.FirstOrDefaultAsync(t=>t.Id==mPProductModifierGroupDto.MarketPlaceProductId)).Title;
            return mPProductModifierGroupDto;
        }

        /// <summary>
        /// Unlike the product update, this one does move the group, since MarketPlaceProductId is
        /// rewritten from the DTO.
        /// </summary>
        public async Task UpdateModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto)
        {
            var group = await _dbContext.MarketPlaceModifierGroups.FirstOrDefaultAsync(t => t.Id == mPProductModifierGroupDto.Id);
            group.Title = mPProductModifierGroupDto.Title;
            group.Priority = mPProductModifierGroupDto.Priority;
            group.MarketPlaceProductId = mPProductModifierGroupDto.MarketPlaceProductId;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Flags the modifier group alone; the modifiers inside it are left as they are.
        /// </summary>
        public async Task DeleteModifierGroup(int id)
        {

            (await _dbContext.MarketPlaceModifierGroups.FirstOrDefaultAsync(t => t.Id == id)).IsDeleted = true;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Inserts a modifier, then enriches the DTO with the generated id, the combined group
        /// label and the linked catalog product title.
        /// </summary>
        public async Task<MPProductModifierDto> CreateModifier(MPProductModifierDto mPProductModifierDto)
        {
            var modifier = new MarketPlaceModifier
            {
                MarketPlaceModifierGroupId = mPProductModifierDto.MarketPlaceModifierGroupId,
                Price = mPProductModifierDto.Price,
                Priority = mPProductModifierDto.Priority,
                ProductId = mPProductModifierDto.ProductId,
                Title = mPProductModifierDto.Title
            };
            _dbContext.MarketPlaceModifiers.Add(modifier);
            await _dbContext.SaveChangesAsync();
            mPProductModifierDto.Id = modifier.Id;
            // Projects to an anonymous type so the label "GroupTitle(ProductTitle)" is built in
            // the query, in the same format GetGroupDetail uses.
            mPProductModifierDto.GroupName = (await _dbContext.MarketPlaceModifierGroups
                .Select(t => new {t.Id, Title = t.Title + $"({t.MarketPlaceProduct.Title})"})
                .FirstOrDefaultAsync(t => t.Id == mPProductModifierDto.MarketPlaceModifierGroupId)).Title;
            
            mPProductModifierDto.Product =
                (await _dbContext.Products.FirstOrDefaultAsync(t => t.Id == mPProductModifierDto.ProductId)).Title;
            return mPProductModifierDto;
        }

        /// <summary>
        /// Rewrites the group link, price, priority, product link and title. GroupName and Product
        /// in the returned DTO are the values the caller sent, not reloaded ones.
        /// </summary>
        public async Task<MPProductModifierDto> UpdateModifier(MPProductModifierDto mPProductModifierDto)
        {
            var modifier = await _dbContext.MarketPlaceModifiers.FirstOrDefaultAsync(t => t.Id == mPProductModifierDto.Id);
            modifier.MarketPlaceModifierGroupId = mPProductModifierDto.MarketPlaceModifierGroupId;
            modifier.Price = mPProductModifierDto.Price;
            modifier.Priority = mPProductModifierDto.Priority;
            modifier.ProductId = mPProductModifierDto.ProductId;
            modifier.Title = mPProductModifierDto.Title;
            await _dbContext.SaveChangesAsync();
            mPProductModifierDto.Id = modifier.Id;
            return mPProductModifierDto;
        }

        public async Task DeleteModifier(int id)
        {

            (await _dbContext.MarketPlaceModifiers.FirstOrDefaultAsync(t => t.Id == id)).IsDeleted = true;
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Builds a nested export tree for one group. FirstAsync throws InvalidOperationException
        /// when no group has that id, so an unknown id fails before any category is read.
        /// </summary>
        public async Task<MPExport> GenerateExportJson(int id)
        {
            var mp = await _dbContext.MarketPlaceGroups.FirstAsync(t => t.Id == id);
            // Every level is filtered on IsDeleted; products, modifier groups and modifiers
            // flagged deleted are not exported.
            var categories = await _dbContext.MarketPlaceCategories.Where(t=>!t.IsDeleted).Where(t=>t.MarketPlaceGroupId==id).Select(t => new MPExportCategory
            {
                Id = t.Id,
                InSale = t.InSale,
                Priority = t.Priority,
                Title = t.Title,
                Products = t.Products.Where(p=>!p.IsDeleted).Select(product => new MPExportProduct
                {
                    Title = product.Title,
                    Id = product.Id,
                    InSale = product.InSale,
                    IsComboOrIsParent = product.IsComboOrIsParent,
                    Price = product.Price,
                    Priority = product.Priority,
                    ProductId = product.Product.ArticulId,
                    ModifierGroups = product.MarketPlaceModifierGroups.Where(g=>!g.IsDeleted).Select(group => new MPExportModifierGroup
                    {
                        Id = group.Id,
                        Priority = group.Priority,
                        Title = group.Title,
                        Modifiers = group.MarketPlaceModifiers.Where(m=>!m.IsDeleted).Select(m=>new MPExportModifier
                        {
                            Title = m.Title,
                            Priority = m.Priority,
                            Id = m.Id,
                            Price = m.Price,
                            ProductId = m.Product.ArticulId
                        })
                    })
                })
            }).ToListAsync();
            
            // Only the group title travels with the categories; hash, sync time and the group id
            // are not part of the export.
            return new MPExport(mp.Title,categories);
        }

        /// <summary>
        /// Rebuilds an exported tree as a brand-new group titled "Export". Ids in the export are
        /// ignored and new rows are created, with each product and modifier re-linked by looking up
        /// its articul in the local catalog. Nothing is added to the context until every lookup has
        /// succeeded.
        /// </summary>
        public async Task<Result> ImportExporetedData(MPExport mPExport)
        {
            var group = new MarketPlaceGroup
            {
                Hash = Guid.NewGuid().ToString(),
                Title = "Export",
                Categories = new List<MarketPlaceCategory>()
            };
            // The export carries no group hash, so a fresh GUID is assigned, as in CreateGroup.
            foreach (var i in mPExport.Categories)
            {
                var mpCategory = new MarketPlaceCategory
                {
                    Title = i.Title,
                    InSale = i.InSale,
                    Priority = i.Priority,
                    Products = new List<MarketPlaceProduct>()
                };
                group.Categories.Add(mpCategory);
                foreach (var product in i.Products)
                {
                    // One catalog query per exported product; an export with 40 products and 200
                    // modifiers costs 240 lookups.
                    var productItem = await _dbContext.Products.FirstOrDefaultAsync(t => t.ArticulId == product.ProductId);
                    if (productItem is null)
                    {
                        // An early return happens before the group is added to the context, so a
                        // failed import writes nothing; the message names the first unmatched
                        // articul.
                        return Result.CreateFail($"Product with articul id {product.ProductId} not found");
                    }
                    var mpProduct = new MarketPlaceProduct
                    {
                        InSale = product.InSale,
                        IsComboOrIsParent = product.IsComboOrIsParent,
                        Title = product.Title,
                        Price = product.Price,
                        Priority = product.Priority,
                        ProductId = productItem.Id,
                        MarketPlaceModifierGroups = new List<MarketPlaceModifierGroup>()
                    };
                    mpCategory.Products.Add(mpProduct);
                    foreach (var modifierGroup in product.ModifierGroups)
                    {
                        var mpGroup = new MarketPlaceModifierGroup
                        {
                            Priority = modifierGroup.Priority,
                            Title = modifierGroup.Title,
                            MarketPlaceModifiers = new List<MarketPlaceModifier>()
                        };
                        mpProduct.MarketPlaceModifierGroups.Add(mpGroup);

                        foreach (var modifier in modifierGroup.Modifiers)
                        {
                            var modifierItem = await _dbContext.Products.FirstOrDefaultAsync(t => t.ArticulId == modifier.ProductId);
                            if (modifierItem is null)
                            {
                                // Same all-or-nothing rule as for products: the partly built graph
                                // is simply discarded.
                                return Result.CreateFail($"Product with articul id {modifier.ProductId} not found");
                            }
                            var mpModifier = new MarketPlaceModifier
                            {
                                Price = modifier.Price,
                                Title = modifier.Title,
                                Priority = modifier.Priority,
                                ProductId = modifierItem.Id
                            };
                            mpGroup.MarketPlaceModifiers.Add(mpModifier);
                        }
                    }
                }   
                
            }
            
            // Adding the root inserts the whole nested graph in one SaveChangesAsync, with foreign
            // keys taken from the collections.
            _dbContext.MarketPlaceGroups.Add(group);
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        /// <summary>
        /// Deep-copies a group with all its categories, products, modifier groups and modifiers,
        /// including soft-deleted ones, since the Include chain applies no IsDeleted filter.
        /// </summary>
        public async Task<Result> Duplicate(int id)
        {
            // AsNoTracking loads detached entities, so editing them below does not modify the
            // source rows; they become a new graph when added.
            var group = await _dbContext.MarketPlaceGroups.AsNoTracking().Include(t=>t.Categories).ThenInclude(t=>t.Products).ThenInclude(t=>t.MarketPlaceModifierGroups).ThenInclude(t=>t.MarketPlaceModifiers).FirstOrDefaultAsync(t=>t.Id==id);
            // A fixed suffix is appended to the title, and the copy is given a minimum sync time,
            // a new hash and articul 0.
            group.Title += "(Копия)";
            group.LastSyncedAt = DateTime.MinValue;
            group.Hash = Guid.NewGuid().ToString();
            group.ArticulId = 0;
            // Resetting every Id to 0 makes Add treat each entity as new, so inserts are generated
            // instead of updates to the originals.
            group.Id = 0;
            foreach (var category in group.Categories)
            {
                // Parent navigations are cleared, leaving each child linked only through its
                // parent's collection, so the new parent keys are taken from the copied graph on
                // save.
                category.MarketPlaceGroup = null;
                category.Id = 0;
                category.ArticulId = 0;

                foreach (var product in category.Products)
                {
                    // Products keep their ProductId and modifiers keep theirs, so the copy points
                    // at the same catalog products as the source.
                    product.Id = 0;
                    product.MarketPlaceCategory = null;
                    foreach (var modifierGroup in product.MarketPlaceModifierGroups)
                    {
                        modifierGroup.Id = 0;
                        modifierGroup.MarketPlaceProduct = null;
                        foreach (var modifier in modifierGroup.MarketPlaceModifiers)
                        {
                            modifier.MarketPlaceModifierGroup = null;
                            modifier.Id = 0;
                        }
                    }
                }
            }
            
            // One SaveChangesAsync inserts the whole copied tree.
            _dbContext.MarketPlaceGroups.Add(group);
            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }
    }
}
