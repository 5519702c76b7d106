/*
 * Records inventory write-offs for ingredients: it lists, reads, creates, edits and soft-deletes
 * write-off documents and keeps each ingredient's warehouse count in step with the item counts.
 * Create, Update and DeleteInventory load the matching IngredientWarehouses row per item, change
 * its Count and LastUpdated, and save everything in one SaveChangesAsync call at the end. Before
 * Update or DeleteInventory change anything, AddHistoryToContext queues a snapshot of the stored
 * document and its items. GetInventoryDetailed later returns those snapshots together with the
 * current document, ordered by CreatedAt.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class InventoryWriteoffController : BaseController
    {
        /// <summary>
        /// Scoped database context that every action reads from and writes to; all queued changes
        /// in an action are written by its single SaveChangesAsync call.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public InventoryWriteoffController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Paged list of write-offs whose creation day falls between from and to, both ends
        /// included.
        /// </summary>
        [HttpGet]
        public async Task<PaginationObject<InventoryWriteoffDisplayDto>> GetInventories(int currentPage, int pageSize, DateTime from, DateTime to)
        {
            // The filter compares only the date part of CreatedAt, so when from and to are
            // midnight values, whole days are matched. Deleted documents are not filtered out;
            // IsDeleted is passed through for the caller.
            var query = _dbContext.InventoryWriteoffs
                .Where(x => x.CreatedAt.Date >= from && x.CreatedAt.Date <= to)
                .Select(x => new InventoryWriteoffDisplayDto
                {
                    CreatedAt = x.CreatedAt,
                    Comment = x.Comment,
                    Id = x.Id,
                    WorkerName = x.Worker.Name,
                    IsDeleted = x.IsDeleted
                });
            // ItemsCount is counted on the filtered query before paging, so it is the total number
            // of matches, not the page size. Paging is 1-based: currentPage 3 with pageSize 20
            // skips 40 rows and takes the next 20, ordered by CreatedAt.
            var paginationResult = new PaginationObject<InventoryWriteoffDisplayDto>
            {
                ItemsCount = await query.CountAsync(),
                Items = await query.OrderBy(x => x.CreatedAt).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };
            return paginationResult;
        }

        [HttpGet("{id}")]
        public async Task<InventoryWriteoffDto> GetInventory(int id)
        {
            // Projects one write-off with its items and each item's ingredient. This returns null
            // when the id is not found or matches no row, and deleted documents are returned as
            // well.
            var inventory = await _dbContext.InventoryWriteoffs
                .Select(x => new InventoryWriteoffDto
                {
                    CreatedAt = x.CreatedAt,
                    Comment = x.Comment,
                    Id = x.Id,
                    IsDeleted = x.IsDeleted,
                    WorkerId = x.WorkerId,
                    Items = x.Items.Select(f => new InventoryWriteoffItemDto
                    {
                        Id = f.Id,
                        ActualCount = f.ActualCount,
                        Ingredient = new IngredientDto
                        {
                            Id = f.Ingredient.Id,
                            Title = f.Ingredient.Title,
                            UnitType = f.Ingredient.UnitType
                        },
                        IngredientId = f.IngredientId,
                        InventoryWriteoffId = f.InventoryWriteoffId,
                        WarehouseCount = f.WarehouseCount,
                        WriteoffCount = f.WriteoffCount
                    })
                }).FirstOrDefaultAsync(x => x.Id == id);
            return inventory;
        }

        [HttpGet("detail/{id}")]
        public async Task<IActionResult> GetInventoryDetailed(int id)
        {
            // Loads the current state in the same detail shape as the history entries so the two
            // can share one list.
            var current = await _dbContext.InventoryWriteoffs
                .Select(x => new InventoryWriteoffDetailDto
                {
                    Id = x.Id,
                    Comment = x.Comment,
                    CreatedAt = x.CreatedAt,
                    IsDeleted = x.IsDeleted,
                    WorkerName = x.Worker.Name,
                    Items = x.Items.Select(i => new InventoryWriteoffItemDto
                    {
                        ActualCount = i.ActualCount,
                        Id = i.Id,
                        Ingredient = new IngredientDto
                        {
                            Id = i.Ingredient.Id,
                            Title = i.Ingredient.Title,
                            UnitType = i.Ingredient.UnitType
                        },
                        IngredientId = i.IngredientId,
                        InventoryWriteoffId = i.InventoryWriteoffId,
                        WarehouseCount = i.WarehouseCount,
                        WriteoffCount = i.WriteoffCount
                    })
                })
                .FirstOrDefaultAsync(x => x.Id == id);
            // Only a missing current document gives 404; if it exists but has no history, the
            // response holds just that one entry.
            if (current == null)
            {
                return NotFound();
            }

            // Each history row is a snapshot taken by AddHistoryToContext before an update or
            // delete. Its CreatedAt is the snapshot time, not the document's creation time.
            // History rows carry no IsDeleted, so it keeps its default in these entries.
            var history = await _dbContext.InventoryWriteoffHistories
                .Where(x => x.InventoryWriteoffId == id)
                .Select(x => new InventoryWriteoffDetailDto()
                {
                    Id = x.Id,
                    Comment = x.Comment,
                    CreatedAt = x.CreatedAt,
                    WorkerName = x.Worker.Name,
                    Items = x.Items.Select(i => new InventoryWriteoffItemDto
                    {
                        ActualCount = i.ActualCount,
                        Id = i.Id,
                        Ingredient = new IngredientDto
                        {
                            Id = i.Ingredient.Id,
                            Title = i.Ingredient.Title,
                            UnitType = i.Ingredient.UnitType
                        },
                        IngredientId = i.IngredientId,
                        WarehouseCount = i.WarehouseCount,
                        WriteoffCount = i.WriteoffCount,
                        InventoryWriteoffId = i.Id,
                    })
                })
                .ToListAsync();

            // The current document is appended after the snapshots, and the whole list is then
            // sorted by CreatedAt.
            history.Add(current);
            return Ok(history.OrderBy(x => x.CreatedAt));
        }

        [HttpPost]
        public async Task<IActionResult> Create(InventoryWriteoffDto inventoryWriteoffDto)
        {
            // CreatedAt is the server's local time at the moment of the request; the client value
            // is ignored.
            InventoryWriteoff inventory = new()
            {
                Comment = inventoryWriteoffDto.Comment,
                CreatedAt = DateTime.Now,
                WorkerId = inventoryWriteoffDto.WorkerId,
                Items = new List<InventoryWriteoffItem>()
            };

            // For each item, the ingredient's warehouse must exist. If one is missing, the method
            // returns before SaveChangesAsync, so none of this request's changes are written.
            foreach (var item in inventoryWriteoffDto.Items)
            {
                var warehouse = await _dbContext.IngredientWarehouses.FirstOrDefaultAsync(x => x.IngredientId == item.IngredientId);
                if (warehouse == null)
                {
                    return BadRequest("Warehouse doesnt exist");
                }
                // The counted quantity replaces the warehouse count outright. It is not adjusted
                // by WriteoffCount here, unlike in Update and DeleteInventory.
                warehouse.Count = item.ActualCount;
                warehouse.LastUpdated = DateTime.Now;
                var invItem = MapperHelper.Map(item);
                inventory.Items.Add(invItem);
                // Marking the warehouse Modified makes SaveChangesAsync write all its columns in
                // the same save as the new document.
                _dbContext.Entry(warehouse).State = EntityState.Modified;
            }
            // The new document and its mapped items are inserted together, and the warehouse edits
            // are written in the same save.
            _dbContext.InventoryWriteoffs.Add(inventory);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> Update(InventoryWriteoffDto inventoryWriteoffDto)
        {
            var inventory = await _dbContext.InventoryWriteoffs
                .FirstOrDefaultAsync(x => x.Id == inventoryWriteoffDto.Id);
            if (inventory == null)
            {
                return NotFound();
            }
            // Deleted documents cannot be edited, and a request that flags the document as deleted
            // is refused; deletion goes only through DeleteInventory.
            if (inventoryWriteoffDto.IsDeleted || inventory.IsDeleted)
            {
                return BadRequest();
            }
            
           // The snapshot is queued before any field is changed, so it holds the values stored
           // before this update. It is written by the same SaveChangesAsync call below.
           await AddHistoryToContext(inventory.Id);
           
            inventory.Comment = inventoryWriteoffDto.Comment;
            inventory.WorkerId = inventoryWriteoffDto.WorkerId;
            foreach (var item in inventoryWriteoffDto.Items)
            {
                var wareHouse = await _dbContext.IngredientWarehouses.FirstOrDefaultAsync(x => x.IngredientId == item.IngredientId);
                if (wareHouse == null)
                {
                    return BadRequest("Warehouse doesnt exist");
                }
                // Item Id 0 means a new line: it is attached to this document, and the warehouse
                // count is set to the counted ActualCount.
                if (item.Id == 0)
                {
                    var add = MapperHelper.Map(item);
                    add.InventoryWriteoffId = inventory.Id;

                    _dbContext.InventoryWriteoffItems.Add(add);
                    wareHouse.Count = item.ActualCount;
                }
                else if (item.IsDeleted)
                {
                    var existing = await _dbContext.InventoryWriteoffItems
                        .FirstOrDefaultAsync(x => x.Id == item.Id && x.InventoryWriteoffId == inventory.Id && x.IngredientId == item.IngredientId);
                    if (existing == null)
                    {
                        return BadRequest("Item doesnt exist");
                    }
                    _dbContext.InventoryWriteoffItems.Remove(existing);
                    wareHouse.Count -= existing.WriteoffCount;
                }
                else
                {
                    // An existing line is matched on Id, document and ingredient together, so an
                    // item cannot be moved to another document or ingredient through this path.
                    var add = await _dbContext.InventoryWriteoffItems
                        .FirstOrDefaultAsync(x => x.Id == item.Id && x.InventoryWriteoffId == inventory.Id && x.IngredientId == item.IngredientId);
                    if (add == null)
                    {
                        return BadRequest("Item doesnt exist");
                    }
                    // The old write-off amount is backed out and the new one applied. For example,
                    // Count 50 with old WriteoffCount 5 and new 8 gives 50 - 5 + 8 = 53.
                    // WarehouseCount on the item is not updated.
                    wareHouse.Count -= add.WriteoffCount;
                    wareHouse.Count += item.WriteoffCount;
                    add.WriteoffCount = item.WriteoffCount;
                    add.ActualCount = item.ActualCount;
                    _dbContext.Entry(add).State = EntityState.Modified;
                }
                wareHouse.LastUpdated = DateTime.Now;
                _dbContext.Entry(wareHouse).State = EntityState.Modified;
            }
            // Comment and WorkerId are saved along with the item and warehouse changes and the
            // queued history snapshot in one call.
            _dbContext.Entry(inventory).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteInventory(int id, int workerId)
        {
            // Items are included because each one's WriteoffCount is backed out of its warehouse
            // below.
            var inventory = await _dbContext.InventoryWriteoffs
                .Include(x => x.Items)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (inventory == null)
            {
                return NotFound();
            }
            if (inventory.IsDeleted)
            {
                return BadRequest();
            }
            
            // The snapshot keeps the worker and items as they were before the delete.
            await AddHistoryToContext(id);
            
            // Every item's write-off amount is subtracted from its ingredient's warehouse count.
            // The document and its items stay in the table, with IsDeleted set to true.
            foreach (var item in inventory.Items)
            {
                var warehouse = await _dbContext.IngredientWarehouses.FirstOrDefaultAsync(x => x.IngredientId == item.IngredientId);
                warehouse.Count -= item.WriteoffCount;
                warehouse.LastUpdated = DateTime.Now;
                _dbContext.Entry(warehouse).State = EntityState.Modified;
            }
            inventory.WorkerId = workerId;
            inventory.IsDeleted = true;
            _dbContext.Entry(inventory).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();

            return NoContent();
        }
        
        
        /// <summary>
        /// Queues an InventoryWriteoffHistory copy of the stored document and its items without
        /// saving it; the calling action's SaveChangesAsync persists it.
        /// </summary>
        private async Task AddHistoryToContext(int inventoryId)
        {
            // AsNoTracking returns a separate copy, so building the snapshot does not touch the
            // tracked instance the caller goes on to edit.
            var inventory = await _dbContext.InventoryWriteoffs
                .AsNoTracking()
                .Include(x => x.Items)
                .FirstOrDefaultAsync(x => x.Id == inventoryId);

            var invHistory = new InventoryWriteoffHistory()
            {
                Comment = inventory.Comment,
                CreatedAt = DateTime.Now,
                InventoryWriteoffId = inventoryId,
                WorkerId = inventory.WorkerId,
                Items = inventory.Items.Select(x =>
                {
                    // Item snapshots copy only the counts and the ingredient. Ids are left for the
                    // database to assign, and the link to the history row comes from being in its
                    // Items collection.
                    var item = new InventoryWriteoffItemHistory()
                    {
                        ActualCount = x.ActualCount,
                        IngredientId = x.IngredientId,
                        WarehouseCount = x.WarehouseCount,
                        WriteoffCount = x.WriteoffCount
                    };
                    return item;
                }).ToList()
            };
            _dbContext.InventoryWriteoffHistories.Add(invHistory);
        }
    }
}
