/*
 * Reads and changes each product's stop-list entry (active flag and remaining quantity) and
 * records each change in an outbox table. The listing merges products that have a stop-list row
 * with those that have none, shown as inactive with zero remainder. An update writes the stop-list
 * row first and then, in a second save, an outbox entry built from the saved row. Clearing
 * deactivates every row for a non-deleted product and queues its outbox entries in one save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class StopListService : IStopListService
    {
        private readonly TelviDorDbContext _dbContext;

        public StopListService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// An empty or null product skips the title filter, and categoryId 0 skips the category
        /// filter. Rows come back sorted by product title.
        /// </summary>
        public async Task<IEnumerable<StopListProductDto>> GetAllStopListProducts(string product,
            int categoryId)
        {
            // ILike gives a case-insensitive substring match; for example, product "tea" becomes
            // the pattern "%tea%".
            var productStoplist = await _dbContext.ProductsStopList
                .WhereIf(!string.IsNullOrEmpty(product),
                    t => EF.Functions.ILike(t.Product.Title, string.Format("%{0}%", product)))
                .WhereIf(categoryId != 0, t => t.Product.ProductCategoryId == categoryId)
                .Where(t => !t.Product.IsDeleted)
                .Select(t => new StopListProductDto
                {
                    IsActive = t.IsActive,
                    Product = t.Product.Title,
                    ProductId = t.ProductId,
                    Remainder = t.Remainder,
                    Id = t.Id,
                    Category = t.Product.ProductCategory.Title,
                    CategoryId = t.Product.ProductCategoryId,
                    LastUpdatedAt = t.LastUpdatedAt,
                    WorkerId = t.WorkerUpdatedId,
                    WorkerName = t.WorkerUpdated.Name
                })
                .ToListAsync();

            // These IDs exclude products that already have a stop-list row, so no product shows up
            // in both lists.
            var productsIdList = productStoplist.Select(t => t.ProductId);
            // Products without a row get the same title, category and deletion filters. They are
            // filled in as inactive with Remainder 0 and leave Id, LastUpdatedAt and the worker
            // fields at their defaults.
            var products = await _dbContext.Products
                .Where(t => !productsIdList.Contains(t.Id))
                .WhereIf(!string.IsNullOrEmpty(product),
                    t => EF.Functions.ILike(t.Title, string.Format("%{0}%", product)))
                .WhereIf(categoryId != 0, t => t.ProductCategoryId == categoryId)
                .Where(t => !t.IsDeleted)
                .Select(t => new StopListProductDto
                {
                    IsActive = false,
                    Product = t.Title,
                    ProductId = t.Id,
                    Remainder = 0,
                    Category = t.ProductCategory.Title,
                    CategoryId = t.ProductCategoryId
                })
                .ToListAsync();

            return productStoplist.Concat(products).OrderBy(t => t.Product);
        }
        
        /// <summary>
        /// Only active rows of non-deleted products are returned, with Remainder exposed as
        /// Quantity. AsNoTracking suits this because the results are only read.
        /// </summary>
        public async Task<IEnumerable<AvailableStopListProductDto>> GetAvailableStopListProducts()
            => await _dbContext.ProductsStopList
                .AsNoTracking()
                .Where(t => t.IsActive)
                .Where(t => !t.Product.IsDeleted)
                .Select(t => new AvailableStopListProductDto
                {
                    ProductId = t.ProductId,
                    Quantity = t.Remainder
                })
                .ToListAsync();

        public async Task<Result> CreateOrUpdateProductStopList(int productId, int workerId,
            UpdateStopListStatus updateStopListStatus)
        {
            // Each product has at most one row here, found by ProductId. If none exists, a new row
            // is created.
            var productStoplist = await _dbContext.ProductsStopList
                .FirstOrDefaultAsync(t => t.ProductId == productId);
            if (productStoplist == null)
                productStoplist = new ProductStopList();

            productStoplist.Remainder = updateStopListStatus.Remainder;
            productStoplist.IsActive = updateStopListStatus.IsActive;
            productStoplist.LastUpdatedAt = DateTime.Now;
            productStoplist.WorkerUpdatedId = workerId;
            productStoplist.ProductId = productId;

            // An Id of 0 means the row came from the constructor above and is not yet tracked, so
            // it must be added. A loaded row is already tracked and saves without this step.
            if (productStoplist.Id == 0)
                _dbContext.ProductsStopList.Add(productStoplist);

            await _dbContext.SaveChangesAsync();

            // The stop-list change has already been saved by this point. The outbox entry is
            // written in a separate SaveChanges call.
            await AddToOutboxAsync(productStoplist);

            return Result.Success;
        }

        public async Task AddToOutboxAsync(ProductStopList change)
        {
            var product = await _dbContext.Products
                .Where(p => p.Id == change.ProductId)
                .Select(p => new {p.ArticulId, p.Title, p.Id})
                .FirstOrDefaultAsync();

            // No entry is written when the product is missing or its ArticulId is 0.
            if (product?.ArticulId != 0 && product != null)
            {
                var outboxEntry = new StopListOutbox
                {
                    ArticulId = product.ArticulId,
                    Quantity = change.Remainder,
                    IsUnlimited = !change.IsActive,
                    Timestamp = change.LastUpdatedAt,
                    ProductId = product.Id,
                    ProductName = product.Title
                };
                _dbContext.StopListOutboxes.Add(outboxEntry);
                await _dbContext.SaveChangesAsync();
            }
        }

        public async Task ClearStopList()
        {
            // Include loads Product so that its ArticulId, Id and Title can be read in the loop.
            var stopLists = await _dbContext.ProductsStopList
                .Include(t => t.Product)
                .Where(t => !t.Product.IsDeleted)
                .ToListAsync();

            foreach (var productStopList in stopLists)
            {
                productStopList.LastUpdatedAt = DateTime.Now;
                productStopList.IsActive = false;
                // Only products with a positive ArticulId get an outbox entry.
                if (productStopList.Product.ArticulId > 0)
                {
                    var outboxEntry = new StopListOutbox()
                    {
                        ArticulId = productStopList.Product.ArticulId,
                        Quantity = productStopList.Remainder,
                        IsUnlimited = !productStopList.IsActive,
                        Timestamp = productStopList.LastUpdatedAt,
                        ProductId = productStopList.Product.Id,
                        ProductName = productStopList.Product.Title
                    };
                    _dbContext.StopListOutboxes.Add(outboxEntry);
                }
            }

            // A single save stores all the deactivations and outbox entries together.
            await _dbContext.SaveChangesAsync();
        }
    }
}
