/*
 * Manages a ready-product warehouse through HTTP endpoints. Each warehouse row holds one product's
 * remainder, and the endpoints list, add, return, recount, activate and delete those rows. Write
 * paths read rows untracked, then mark only Remainder and LastUpdated as modified, so the UPDATE
 * touches just those columns. When IsFoodPoint is set, new totals go to the call-center service
 * before SaveChangesAsync, and a failed call stops the request with nothing saved. After each save
 * that uses it, SynchronizationModelCreator records the changed rows under a numeric code, so
 * syncing always follows a successful save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Warehouse;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    [ApiController]
    [Route("/api/v1/ready-product-warehouse")]
    public class ReadyProductWarehouseController : BaseController
    {
        /// <summary>
        /// Shared by every endpoint; all endpoints query through it, and the write paths save
        /// through it.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Called only in three places: the food-point branches of the accept and create paths, and
        /// the delete that carries a worker id.
        /// </summary>
        private readonly ICallCenterReadyProductWarehouseApiService _callCenterReadyProductWarehouse;
        private readonly IRegEditValueProvider _regEditValueProvider;

        /// <summary>
        /// Read once in the constructor, so a changed setting takes effect only for a new
        /// controller instance.
        /// </summary>
        public bool IsFoodPoint { get; }

        /// <summary>
        /// Unlike IsFoodPoint, this is fetched from the provider each time it is read; it is passed
        /// along when the call center is asked to delete a product.
        /// </summary>
        public string Key => _regEditValueProvider.GetUniqueClientKeyValue();

        public ReadyProductWarehouseController(
            TelviDorDbContext telviDorDbContext,
            ICallCenterReadyProductWarehouseApiService callCenterReadyProductWarehouse,
            IRegEditValueProvider regEditValueProvider)
        {
            _dbContext = telviDorDbContext;
            _callCenterReadyProductWarehouse = callCenterReadyProductWarehouse;
            _regEditValueProvider = regEditValueProvider;
            IsFoodPoint = regEditValueProvider.IsFoodPoint;
        }

        
        /// <summary>
        /// Filters, sorts and pages warehouse rows, then projects them to DTOs. For example,
        /// currentPage 3 with pageSize 20 skips 40 rows and returns rows 41 to 60.
        /// </summary>
        [HttpGet]
        public async Task<PaginationObject<ReadyProductWarehouseDto>> GetReadyProducts (int currentPage, int pageSize,
            int categoryId = default, string productString = default, string sortOrder = default, bool ignorePagination = default)
        {
            var query = _dbContext.ReadyProductWarehouses
                .Select(x => x);
            
            // A categoryId of 0 is the default and means no category filter.
            if (categoryId != default)
            {
                query = query.Where(x => x.Product.ProductCategoryId == categoryId);
            }
            
            if (!string.IsNullOrWhiteSpace(productString))
            {
                // ILike is the PostgreSQL case-insensitive LIKE, so "milk" matches any title
                // containing "Milk" anywhere.
                query = query.Where(x => EF.Functions.ILike(x.Product.Title, $"%{productString}%"));
            }
            
            // An unrecognized or missing sortOrder falls back to newest LastUpdated first, the
            // same as "date_desc".
            query = sortOrder switch
            {
                "date_desc" => query.OrderByDescending(x => x.LastUpdated),
                "date_asc" => query.OrderBy(x => x.LastUpdated),
                "category_desc" => query.OrderByDescending(x => x.Product.ProductCategory.Title),
                "category_asc" => query.OrderBy(x => x.Product.ProductCategory.Title),
                "product_desc" => query.OrderByDescending(x => x.Product.Title),
                "product_asc" => query.OrderBy(x => x.Product.Title),
                _ => query.OrderByDescending(x => x.LastUpdated)
            };

            // Counted after filtering but before Skip/Take, so ItemsCount is the total number of
            // matches and not the size of the page.
            var itemsCount = await query.CountAsync();

            // With ignorePagination true, every matching row is returned, and currentPage and
            // pageSize are ignored.
            if (!ignorePagination)
            {
                query = query
                    .Skip((currentPage - 1) * pageSize)
                    .Take(pageSize).AsNoTracking();
            }

            var result = query
                .Select(x => new ReadyProductWarehouseDto()
                {
                    CategoryId = x.Product.ProductCategoryId,
                    CategoryTitle = x.Product.ProductCategory.Title,
                    Count = x.Remainder,
                    LastUpdated = x.LastUpdated,
                    ProductId = x.ProductId,
                    ProductTitle = x.Product.Title,
                    Id = x.Id,
                    IsActive = x.IsActive
                });


            var resultPage = new PaginationObject<ReadyProductWarehouseDto>()
            {
                ItemsCount = itemsCount,
                Items = await result.ToListAsync()
            };
            
            return resultPage;
        }
        
        
        /// <summary>
        /// Adds incoming counts to existing rows or creates new rows. It replies with each
        /// product's resulting total, not the amount that was added.
        /// </summary>
        [HttpPost("accept-ready-products")]
        public async Task<IActionResult> AcceptReadyProducts([FromBody] IEnumerable<AcceptedReadyProduct> products)
        {
            var result = new List<AcceptedReadyProduct>();
            var newWarehouses = new List<ReadyProductWarehouse>();
            var updatedWarehouses = new List<ReadyProductWarehouseSync>();
            foreach (var product in products)
            {
                // Each product is looked up separately and untracked; the Entry calls below attach
                // it, so only the two marked columns are written.
                var existedWarehouse = await _dbContext.ReadyProductWarehouses
                    .AsNoTracking()
                    .FirstOrDefaultAsync(x => x.ProductId == product.ProductId);
                if (existedWarehouse is not null)
                {
                    // Accepting 3 into a row holding 5 makes Remainder 8, and 8 is the Count
                    // reported back and sent to the call center.
                    existedWarehouse.Remainder += product.Count;
                    existedWarehouse.LastUpdated = DateTime.Now;
                    _dbContext.Entry(existedWarehouse)
                        .Property(x => x.Remainder).IsModified = true;
                    _dbContext.Entry(existedWarehouse)
                        .Property(x => x.LastUpdated).IsModified = true;
                    
                    // Updated rows can be mapped now because they already have their database Id.
                    updatedWarehouses.Add(MapperHelper.Map(existedWarehouse));
                }
                else
                {
                    // A new row starts active and holds exactly the accepted count.
                    existedWarehouse = new ReadyProductWarehouse()
                    {
                        IsActive = true,
                        LastUpdated = DateTime.Now,
                        Remainder = product.Count,
                        ProductId = product.ProductId,
                    };
                    _dbContext.Add(existedWarehouse);
                    newWarehouses.Add(existedWarehouse);
                }
                
                // Count carries the running total, and ProductArticulId is echoed from the request
                // for the call-center payload.
                result.Add(new AcceptedReadyProduct()
                {
                    Count = existedWarehouse.Remainder,
                    ProductArticulId = product.ProductArticulId,
                    ProductId = product.ProductId
                });
            }
            
            
            if (IsFoodPoint)
            {
                // The call center receives absolute counts keyed by articul id, not the product
                // id.
                var resultRes = await _callCenterReadyProductWarehouse.ChangeReadyProductWarehouseCount(result.Select(x =>
                    new WarehouseProductCountDto()
                    {
                        Count = (double)x.Count,
                        ProductId = x.ProductArticulId,
                    }));

                // Returning here skips SaveChangesAsync, so none of the staged adds or updates are
                // stored and nothing is queued for sync.
                if (!resultRes.IsSuccess)
                {
                    return BadRequest(new Result<List<AcceptedReadyProduct>>()
                    {
                        ErrorCode = resultRes.ErrorCode
                    });
                }
            }
            
            await _dbContext.SaveChangesAsync();
            
            // New rows are mapped only after the save, so the Ids generated on insert are
            // included; new and updated rows go into separate arrays with different codes.
            SynchronizationModelCreator.Builder
                .AddDataAsNewArrayJson(newWarehouses.Select(x =>
                {
                    return MapperHelper.Map(x);
                }), 150)
                .AddDataAsNewArrayJson(updatedWarehouses, 151);
            await SynchronizationModelCreator.SaveBuilded();

            return Ok(new Result<List<AcceptedReadyProduct>>()
            {
                IsSuccess = true,
                Value = result
            });
        }
        
        /// <summary>
        /// Subtracts returned counts from existing rows. Every product must already have a row and
        /// must not go below zero.
        /// </summary>
        [HttpPut("return-ready-products")]
        public async Task<IActionResult> ReturnReadyProducts([FromBody] IEnumerable<ReturnReadyProduct> products)
        {
            var rpw = new List<ReadyProductWarehouseSync>();
            foreach (var product in products)
            {
                var existedWarehouse = await _dbContext.ReadyProductWarehouses
                    .AsNoTracking()
                    .FirstOrDefaultAsync(x => x.ProductId == product.ProductId);
                if (existedWarehouse is not null)
                {
                    // Returning 4 from a row holding 3 gives -1, so the request is rejected with
                    // that ProductId in Value.
                    existedWarehouse.Remainder -= product.Count;
                    existedWarehouse.LastUpdated = DateTime.Now;
                    
                    if (existedWarehouse.Remainder < 0)
                    {
                        // The early returns happen before SaveChangesAsync, so no row in the
                        // request is saved, even rows that passed earlier in the loop.
                        return BadRequest(new Result<int>()
                        {
                            Value = existedWarehouse.ProductId
                        });
                    }
                    
                    _dbContext.Entry(existedWarehouse)
                        .Property(x => x.Remainder).IsModified = true;
                    _dbContext.Entry(existedWarehouse)
                        .Property(x => x.LastUpdated).IsModified = true;
                    
                    rpw.Add(MapperHelper.Map(existedWarehouse));
                }
                else
                {
                    // A product with no warehouse row is rejected without a body.
                    return BadRequest();
                }
            }

            await _dbContext.SaveChangesAsync();
            
            SynchronizationModelCreator.Builder
                .AddDataAsNewArrayJson(rpw, 191);
            await SynchronizationModelCreator.SaveBuilded();

            return Ok(new Result<int>()
            {
                IsSuccess = true
            });
        }
        
        /// <summary>
        /// Adds stock produced from ingredients. Alongside the warehouse changes, it writes one
        /// ReadyProductCreation log whose items hold the added amounts.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CreateOrUpdateReadyProduct([FromBody] CreateReadyProductFromIngredientRequest request)
        {
            var result = new List<AcceptedReadyProduct>();

            var creationReadyProductEntity = new ReadyProductCreation()
            {
                Created = DateTime.Now,
                // A single product added from the stock list comes without a worker: the one in
                // the request header.
                WorkerId = request.WorkerId == 0 ? GetWorkerIdFromRequestHeader() : request.WorkerId,
                ReadyProductCreationItems = new List<ReadyProductCreationItem>()
            };
            var newWarehouses = new List<ReadyProductWarehouse>();
            var updatedWarehouses = new List<ReadyProductWarehouseSync>();
            
            foreach (var readyProductWarehouse in request.ReadyProductWarehouses)
            {
                // The add-or-create logic here matches AcceptReadyProducts, but the amount added
                // comes from each item's Remainder.
                var existedWarehouse = await  _dbContext.ReadyProductWarehouses
                    .AsNoTracking()
                    .FirstOrDefaultAsync(x => x.ProductId == readyProductWarehouse.ProductId);
                if (existedWarehouse is not null)
                {
                    existedWarehouse.Remainder += readyProductWarehouse.Remainder;
                    existedWarehouse.LastUpdated = DateTime.Now;
                    
                    _dbContext.Entry(existedWarehouse)
                        .Property(x => x.Remainder).IsModified = true;
                    _dbContext.Entry(existedWarehouse)
                        .Property(x => x.LastUpdated).IsModified = true;
                    
                    updatedWarehouses.Add(MapperHelper.Map(existedWarehouse));
                }
                else
                {
                    existedWarehouse = new ReadyProductWarehouse()
                    {
                        IsActive = true,
                        LastUpdated = DateTime.Now,
                        Remainder = readyProductWarehouse.Remainder,
                        ProductId = readyProductWarehouse.ProductId,
                    };
                    _dbContext.Add(existedWarehouse);
                    newWarehouses.Add(existedWarehouse);
                }

                // Looked up only to get ArticulId for the call-center payload; ProductId is left
                // unset in these result entries.
                var product = await _dbContext.Products
                    .AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Id == readyProductWarehouse.ProductId);
                result.Add(new AcceptedReadyProduct
                {
                    Count = existedWarehouse.Remainder,
                    ProductArticulId = product.ArticulId
                });
                
                // The log item keeps the amount added by this request, while result keeps the new
                // total.
                creationReadyProductEntity.ReadyProductCreationItems.Add(new ReadyProductCreationItem()
                {
                    Count = readyProductWarehouse.Remainder,
                    ProductId = readyProductWarehouse.ProductId
                });
            }
            // Queued together with the warehouse changes, so it is stored only if the call-center
            // step passes.
            _dbContext.ReadyProductCreations.Add(creationReadyProductEntity);
            
            if (IsFoodPoint)
            {
                var res = await _callCenterReadyProductWarehouse.ChangeReadyProductWarehouseCount(result.Select(x =>
                    new WarehouseProductCountDto()
                    {
                        Count = (double)x.Count,
                        ProductId = x.ProductArticulId,
                    }));
                if (!res.IsSuccess)
                {
                    // Unlike AcceptReadyProducts, this failure returns no error code.
                    return BadRequest();
                }
            }
            
            await _dbContext.SaveChangesAsync();
            
            SynchronizationModelCreator.Builder
                .AddDataAsNewArrayJson(newWarehouses.Select(f =>
                {
                    return MapperHelper.Map(f);
                }), 258)
                .AddDataAsNewArrayJson(updatedWarehouses, 259);
            await SynchronizationModelCreator.SaveBuilded();

            return Ok();
        }
        
        /// <summary>
        /// Removes one product's whole warehouse row and logs the removal against the given worker.
        /// Route segments productid and workerid bind to the parameters without regard to case.
        /// </summary>
        [HttpDelete("{productid:int}/{workerid:int}")]
        public async Task<IActionResult> DeleteFromWarehouseReadyProduct(int productId, int workerId)
        {
            var existedWarehouse = await _dbContext.ReadyProductWarehouses
                .AsNoTracking()
                .Include(z => z.Product)
                .FirstOrDefaultAsync(x => x.ProductId == productId);
            
            if (existedWarehouse is null)
            {
                return NotFound();
            }

            _dbContext.ReadyProductWarehouses.Remove(existedWarehouse);
            
            // The removal log records the full remainder the row held at deletion, taken from the
            // row loaded above.
            var temp = new ReadyProductRemoving()
            {
                Count = existedWarehouse.Remainder,
                Created = DateTime.Now,
                ProductId = productId,
                WorkerId = workerId,
            };
            _dbContext.ReadyProductRemovings.Add(temp);
            
            // Deletion and log are saved together before any outside call, so a call-center
            // failure after this point does not bring the row back.
            await _dbContext.SaveChangesAsync();

            var product = await _dbContext.Products
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == productId);
            // The call center is told only about products with a positive ArticulId, and this
            // happens whether or not IsFoodPoint is set.
            if (product.ArticulId > 0)
            {
                await _callCenterReadyProductWarehouse.DeleteReadyProductInWarehouse(product.ArticulId, Key);
            }
            
            // The row was read before removal, so its values are still available to build the sync
            // delete record.
            await SynchronizationModelCreator.CreateModelAsDelete(MapperHelper.Map(existedWarehouse), 289);
            
            return Ok();
        }
        
        /// <summary>
        /// Overwrites a row's remainder with an absolute value, finding the row by warehouse Id
        /// rather than product id.
        /// </summary>
        [HttpPut("change-remainder")]
        public async Task<IActionResult> ChangeReadyProductRemainder(ReadyProductWarehouse readyProductWarehouse)
        {
            var existedWarehouse = await _dbContext.ReadyProductWarehouses
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == readyProductWarehouse.Id);
            if (existedWarehouse is null)
            {
                return BadRequest();
            }

            // This replaces the remainder rather than adding to it, so a request with 10 leaves
            // exactly 10 whatever the row held.
            existedWarehouse.Remainder = readyProductWarehouse.Remainder;
            existedWarehouse.LastUpdated = DateTime.Now;
            _dbContext.Entry(existedWarehouse)
                .Property(x => x.Remainder).IsModified = true;
            _dbContext.Entry(existedWarehouse)
                .Property(x => x.LastUpdated).IsModified = true;
            
            await _dbContext.SaveChangesAsync();
            
            // Only sync is notified here; the call center is not called on this path.
            await SynchronizationModelCreator.CreateModelAsPost(MapperHelper.Map(existedWarehouse), 309);

            return Ok();
        }
        
        /// <summary>
        /// Deletes by key alone, using a stub entity that holds only the Id, so the row is never
        /// loaded first.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteReadyProduct(int id)
        {
            _dbContext.ReadyProductWarehouses.Remove(new ReadyProductWarehouse()
            {
                Id = id
            });
            await _dbContext.SaveChangesAsync();
            
            // The sync record is built from a fresh stub, so it carries only the Id and default
            // values for every other field.
            await SynchronizationModelCreator.CreateModelAsDelete(MapperHelper.Map(new ReadyProductWarehouse()
            {
                Id = id
            }), 321);

            return NoContent();
        }
        
        /// <summary>
        /// Sets the IsActive flag and touches LastUpdated. Unlike the other write paths, nothing is
        /// sent to sync or to the call center.
        /// </summary>
        [HttpPut("is-active")]
        public async Task<IActionResult> ChangeState(WarehouseStateDto warehouseStateDto)
        {
            // This query is tracked, and the state is then set to Modified, so every column of the
            // row is written, not just the two changed ones.
            var readyProduct = await _dbContext.ReadyProductWarehouses
                .FirstOrDefaultAsync(x => x.Id == warehouseStateDto.Id);
            if (readyProduct is null)
            {
                return NotFound();
            }
            readyProduct.IsActive = warehouseStateDto.IsActive;
            readyProduct.LastUpdated = DateTime.Now;
            _dbContext.Entry(readyProduct).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();
            return Ok();
        }
    }
}
