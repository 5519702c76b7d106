/*
 * Serves an HTTP API for inventory counts of ingredients in a warehouse: a paged list, a single
 * count, a count together with its history snapshots, creating an empty count, saving its items
 * and status, and cancelling it. Saving and cancelling change the per-warehouse ingredient stock
 * rows when a count is applied, re-applied or taken back. Before an accepted count is changed or
 * cancelled, its stored state is copied into a history row, and the detail endpoint returns those
 * rows. Only the newest non-cancelled count of a warehouse can be saved, and saves go through one
 * process-wide semaphore, so they run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Licensing;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Attributes;
using Telvidor.Application.Extensions;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Mapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TelviDor.Shared;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Each writing action stages its changes on _dbContext and writes them with one
    /// SaveChangesAsync call at its end, so an action that returns before that call writes nothing.
    /// </summary>
    [RequireFeature(Feature.Inventory)]
    public class InventoryController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<InventoryController> _logger;
        /// <summary>
        /// Static, so one semaphore with a count of 1 is shared by every controller instance in the
        /// process, not just within one request.
        /// </summary>
        private readonly static SemaphoreSlim _semaphor = new SemaphoreSlim(1);

        public InventoryController(TelviDorDbContext dbContext, ILogger<InventoryController> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        [HttpGet]
        public async Task<PaginationObject<InventoryWriteoffDisplayDto>> GetInventories(int currentPage, int pageSize, DateTime from, DateTime to)
        {
            // Newest non-cancelled count across all warehouses, ignoring the date range below. It
            // is 0 when there is none, and it is read once and used as a constant in the
            // projection.
            int lastInventoryId = await _dbContext.InventoryWriteoffs.Where(x=>x.InventoryStatus!=InventoryStatus.Canceled).OrderByDescending(N => N.CreatedAt).Select(T => T.Id).FirstOrDefaultAsync();

            // Only the date part of CreatedAt is compared. A to value on some day includes that
            // whole day, but a from value with a time after midnight leaves out its own day.
            IQueryable<InventoryWriteoffDisplayDto> query = _dbContext.InventoryWriteoffs.Where(N=>N.CreatedAt.Date>=from && N.CreatedAt.Date<=to).Select(x => new InventoryWriteoffDisplayDto()
            {
                CreatedAt = x.CreatedAt,
                Comment = x.Comment,
                Id = x.Id,
                WorkerName = x.Worker.Name,
                InventoryStatus = x.InventoryStatus,
                LastInventory=lastInventoryId==x.Id,
                WarehouseId=x.WarehouseId.Value,
                WarehouseTitle=x.Warehouse.Title
            });
            
            // ItemsCount counts the whole filtered set before paging. Pages start at 1 and run
            // oldest first: page 3 with pageSize 20 skips 40 rows and takes the next 20.
            return new PaginationObject<InventoryWriteoffDisplayDto>()
            {
                ItemsCount = await query.CountAsync(),
                Items = await query.OrderBy(V=>V.CreatedAt).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };
        }

        [HttpGet("{id}")]
        public async Task<InventoryWriteoffDto> GetInventory(int id)
        {
            // The projection runs in the database, and the result is null when no count has this
            // id.
            InventoryWriteoffDto inventory =  await _dbContext.InventoryWriteoffs.Select(x => new InventoryWriteoffDto()
            {
                CreatedAt = x.CreatedAt,
                Comment = x.Comment,
                Id = x.Id,
                InventoryStatus = x.InventoryStatus,
                WorkerId = x.WorkerId,
                WarehouseId = x.WarehouseId.Value,
                WarehouseTitle=x.Warehouse.Title,
                Items = x.Items.Select(f => new InventoryWriteoffItemDto()
                {
                    Id = f.Id,
                    ActualCount = f.ActualCount,
                    Ingredient = new TelviDor.Shared.DTO.IngredientDto()
                    {
                        Id = f.Ingredient.Id,
                        Title = f.Ingredient.Title,
                        UnitType = f.Ingredient.UnitType
                    },
                    IngredientId = f.IngredientId,
                    InventoryWriteoffId = f.InventoryWriteoffId,
                    WarehouseCount = f.WarehouseCount,
                    WriteoffCount = f.WriteoffCount,
                    SelfPrice = f.IngredientSelfPrice
                })
            }).FirstOrDefaultAsync(x => x.Id == id);
            return inventory;
        }

        [HttpGet("{id}/detail")]
        public async Task<IActionResult> GetInventoryDetailed(int id)
        {
            // The live count is one entry and is the only entry that carries an InventoryStatus.
            InventoryWriteoffDetailDto current = await _dbContext.InventoryWriteoffs.Select(x => new InventoryWriteoffDetailDto()
            {
                Id = x.Id,
                Comment = x.Comment,
                CreatedAt = x.CreatedAt,
                InventoryStatus = x.InventoryStatus,
                WorkerName = x.Worker.Name,
                Items = x.Items.Select(i => new InventoryWriteoffItemDto()
                {
                    ActualCount = i.ActualCount,
                    Id = i.Id,
                    Ingredient = new TelviDor.Shared.DTO.IngredientDto()
                    {
                        Id = i.Ingredient.Id,
                        Title = i.Ingredient.Title,
                        UnitType = i.Ingredient.UnitType
                    },
                    IngredientId = i.IngredientId,
                    InventoryWriteoffId = i.InventoryWriteoffId,
                    WarehouseCount = i.WarehouseCount,
                    WriteoffCount = i.WriteoffCount,
                    SelfPrice = i.IngredientSelfPrice
                })
            }).FirstOrDefaultAsync(x => x.Id == id);

            // Snapshots use the same DTO, but their Id is the history row's id and their items
            // carry no self price.
            var history =await _dbContext.InventoryWriteoffHistories.Where(x => x.InventoryWriteoffId == id).Select(x => new InventoryWriteoffDetailDto()
            {
                Id = x.Id,
                Comment = x.Comment,
                CreatedAt = x.CreatedAt,
                WorkerName = x.Worker.Name,
                Items = x.Items.Select(i => new InventoryWriteoffItemDto()
                {
                    ActualCount = i.ActualCount,
                    Id = i.Id,
                    Ingredient = new TelviDor.Shared.DTO.IngredientDto()
                    {
                        Id = i.Ingredient.Id,
                        Title = i.Ingredient.Title,
                        UnitType = i.Ingredient.UnitType
                    },
                    IngredientId = i.IngredientId,
                    WarehouseCount = i.WarehouseCount,
                    WriteoffCount = i.WriteoffCount,
                    InventoryWriteoffId = i.Id
                })
            }).ToListAsync();
            // The live count keeps its original CreatedAt, and each snapshot is stamped when it
            // was taken, so the live entry sorts before its snapshots.
            history.Add(current);
            return Ok(history.OrderBy(x=>x.CreatedAt));
        }

        [HttpPost]
        public async Task<IActionResult> CreateInventory(CreateInventoryRequest createInventoryRequest)
        {
            // A new count starts Created with no items, in local time. The response carries no Id,
            // so the count shows up only through the list endpoints.
            InventoryWriteoff inventory = new InventoryWriteoff()
            {
                CreatedAt = DateTime.Now,
                WorkerId = GetWorkerIdFromRequestHeader(),
                InventoryStatus = InventoryStatus.Created,
                WarehouseId=createInventoryRequest.WarehouseId
            };
            _dbContext.InventoryWriteoffs.Add(inventory);
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpPost("{id}/manage")]
        public async Task<IActionResult> ManageInventory(int id, InventoryWriteoffDto inventoryWriteoffDto)
        {
            // Waits with no timeout or cancellation, so concurrent saves queue here.
            await _semaphor.WaitAsync();
            try
            {
                // Awaited inside the try so the semaphore is released only after the inner work
                // ends. Any exception is logged and turned into a 400 with a generic message.
                return await ManageInventoryInner(id, inventoryWriteoffDto);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при попытке сохранить инвентаризацию");
                return BadRequest(Result.CreateFail(Constants.SomethingWentWrong));
            }
            finally
            {
                _semaphor.Release();
            }
        }
        private async Task<IActionResult> ManageInventoryInner(int id,InventoryWriteoffDto inventoryWriteoffDto)
        {
            // An untracked read used only to check existence and status and to get the warehouse.
            // The row that gets edited is the tracked one loaded below.
            var currentInventory = await _dbContext.InventoryWriteoffs.AsNoTracking().FirstOrDefaultAsync(t => t.Id == id);

            if (currentInventory == null)
            {
                return NotFound(Result.CreateFail(Constants.EntityNotFound));
            }
            else if (currentInventory.InventoryStatus == InventoryStatus.Canceled)
            {
                return NotFound(Result.CreateFail(Constants.EntityCanceled));
            }

            // Newest non-cancelled count of the same warehouse. The count read above qualifies, so
            // this query finds at least that one.
            var current = await _dbContext.InventoryWriteoffs.OrderByDescending(x=>x.CreatedAt).Where(x=>x.InventoryStatus!=InventoryStatus.Canceled).Where(x=>x.WarehouseId==currentInventory.WarehouseId).FirstOrDefaultAsync();

            // Compares against the Id in the body, not the route. The route id only picks the
            // warehouse. For example, if a warehouse has counts 4 and 9 with 9 newest, a body Id
            // of 4 is rejected.
            if (current.Id != inventoryWriteoffDto.Id)
            {
                return NotFound(Result.CreateFail(Constants.CannotUpdateCurrentInventory));
            }

            var workerId = Request.GetWorkerId();
            var inventory = current;

            // The client's warehouse is replaced with the stored one, so every stock change below
            // lands in the count's own warehouse.
            inventoryWriteoffDto.WarehouseId = currentInventory.WarehouseId.Value;

            if (inventory.InventoryStatus == InventoryStatus.Accepted)
            {
                // The snapshot is read from the database before the worker and comment are
                // replaced, so the history row keeps the previous worker.
                await AddHistoryToContext(inventory.Id);
                inventory.WorkerId = workerId;
                // Saving an accepted count as created takes back the stock it applied, as a
                // cancel does.
                if (inventoryWriteoffDto.InventoryStatus == InventoryStatus.Created)
                {
                    // These are the stored items. The Created handler that runs next does not
                    // touch stock, so this loop is the only stock change on this path.
                    foreach (var item in await _dbContext.InventoryWriteoffItems.Where(x => x.InventoryWriteoffId == inventory.Id).ToListAsync())
                    {
                        var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, inventoryWriteoffDto.WarehouseId);
                        ingredientWarehouse.Count -= item.WriteoffCount;
                        ingredientWarehouse.LastUpdated = DateTime.Now;
                    }
                }
            }

            inventory.Comment = inventoryWriteoffDto.Comment;

            List<InventoryWriteoffItem> result = new List<InventoryWriteoffItem>();

            // Any requested status other than Created goes through the Accepted handler, which
            // changes stock. It gets the stored status because inventory.InventoryStatus is not
            // updated until below.
            if (inventoryWriteoffDto.InventoryStatus == InventoryStatus.Created)
            {
                result = await HandleItemsWhenInvetoryCreatedState(inventoryWriteoffDto, inventory);
            }
            else
            {
                result = await HandleItemsWhenInvetoryAcceptedState(inventoryWriteoffDto, inventory.Id, inventory.InventoryStatus);
            }

            // Only items kept or added in this request are checked. For example, ingredient ids 5,
            // 5, 7 give group counts 2 and 1, so the save is rejected and SaveChangesAsync is not
            // reached.
            if (result.GroupBy(t => t.IngredientId).Select(t => t.Count()).Any(count => count > 1))
            {
                return BadRequest(Result.CreateFail(Constants.UnableSaveInventory_IngredientUniqueConstraint));
            }

            // Set only now, so both handlers saw the previous status.
            inventory.InventoryStatus = inventoryWriteoffDto.InventoryStatus;

            // One save writes the count, its items, the history snapshot and the stock rows
            // together.
            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        private async Task<List<InventoryWriteoffItem>> HandleItemsWhenInvetoryCreatedState(InventoryWriteoffDto inventoryWriteoffDto,InventoryWriteoff inventory)
        {
            // Works only on item rows. It leaves stock, self price and WarehouseCount untouched.
            List<InventoryWriteoffItem> result = new List<InventoryWriteoffItem>();

            foreach (var item in inventoryWriteoffDto.Items)
            {
                // The lookup is limited to this count, so an Id that belongs to another count
                // gives null. Unless that item is marked deleted, it then becomes a new item.
                var currentItem = await _dbContext.InventoryWriteoffItems.FirstOrDefaultAsync(x => x.Id == item.Id && x.InventoryWriteoffId == inventory.Id);
                if (item.IsDeleted)
                {
                    _dbContext.InventoryWriteoffItems.Remove(currentItem);
                    continue;
                }
                if (currentItem == null)
                {
                    currentItem = new InventoryWriteoffItem();
                }
                currentItem.InventoryWriteoffId = inventory.Id;
                currentItem.WriteoffCount = item.WriteoffCount;
                currentItem.IngredientId = item.IngredientId;
                currentItem.ActualCount = item.ActualCount;

                // Id 0 means the row is not stored yet. Rows found above are tracked and updated
                // in place.
                if (currentItem.Id == 0)
                {
                    _dbContext.InventoryWriteoffItems.Add(currentItem);
                }

                // Deleted items, and stored items absent from the request, are not in the result.
                result.Add(currentItem);
            }

            return result;
        }

        private async Task<List<InventoryWriteoffItem>> HandleItemsWhenInvetoryAcceptedState(InventoryWriteoffDto inventoryWriteoffDto, int inventoryId, InventoryStatus previousStatus)
        {
            List<InventoryWriteoffItem> result = new List<InventoryWriteoffItem>();
            foreach (var item in inventoryWriteoffDto.Items)
            {
                // Fetched for every item, deleted ones included, and LastUpdated is set on each
                // below.
                var ingredientWarehouse = await  _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, inventoryWriteoffDto.WarehouseId);
                var ingredientSelfprice = await _dbContext.GetCurrentIngredientSelfPrice(item.IngredientId, inventoryWriteoffDto.WarehouseId);

                // Id is checked before IsDeleted, so a new item marked deleted is still added.
                if (item.Id == 0)
                {
                    var inventoryItem = MapperHelper.Map(item);
                    inventoryItem.InventoryWriteoffId = inventoryId;
                    inventoryItem.IngredientSelfPrice = ingredientSelfprice == null ? 0 : ingredientSelfprice.Price;
                    _dbContext.InventoryWriteoffItems.Add(inventoryItem);
                    // A new item sets stock to ActualCount outright rather than adding
                    // WriteoffCount. For example, stock 10 with ActualCount 7 becomes 7.
                    ingredientWarehouse.Count = item.ActualCount;
                    result.Add(inventoryItem);
                }
                else if (item.IsDeleted)
                {
                    var deletedItem = await _dbContext.InventoryWriteoffItems.FirstOrDefaultAsync(x => x.Id == item.Id && x.InventoryWriteoffId == inventoryId);
                    _dbContext.InventoryWriteoffItems.Remove(deletedItem);
                    if (previousStatus == InventoryStatus.Accepted)
                    {
                        // Removing an item from an accepted count subtracts the stored writeoff
                        // amount.
                        ingredientWarehouse.Count -= deletedItem.WriteoffCount;
                    }
                }
                else
                {
                    // Stock moves by the difference between the old and new WriteoffCount. With
                    // stock 10, old 3 and new 5, it becomes 10 - 3 + 5 = 12 if the count was
                    // Accepted, and 10 + 5 = 15 if it was Created.
                    var currentItem = await _dbContext.InventoryWriteoffItems.FirstOrDefaultAsync(x => x.Id == item.Id && x.InventoryWriteoffId == inventoryId);
                    if (previousStatus == InventoryStatus.Accepted)
                    {
                        ingredientWarehouse.Count -= currentItem.WriteoffCount;
                    }
                    ingredientWarehouse.Count += item.WriteoffCount;
                    currentItem.WriteoffCount = item.WriteoffCount;
                    currentItem.ActualCount = item.ActualCount;
                    // The self price is refreshed from the current price on every save, and is 0
                    // when there is none.
                    currentItem.IngredientSelfPrice = ingredientSelfprice == null ? 0 : ingredientSelfprice.Price;
                    result.Add(currentItem);
                }

                // Nothing is saved here. ManageInventoryInner calls SaveChangesAsync after the
                // duplicate check.
                ingredientWarehouse.LastUpdated = DateTime.Now;
            }

            return result;
        }

        [HttpPut("{id}/cancel")]
        public async Task<IActionResult> CancelInventory(int id)
        {
            // Loaded tracked and with its items, because the stock loop below needs them.
            InventoryWriteoff inventory = await _dbContext.InventoryWriteoffs.Include(x => x.Items).FirstOrDefaultAsync(x => x.Id == id);

            // Any count can be cancelled, not only the newest. Once cancelled, GetInventories and
            // ManageInventoryInner skip it when they pick the latest count.
            if (inventory == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }else if(inventory.InventoryStatus == InventoryStatus.Canceled)
            {
                return BadRequest(Result.CreateFail(Constants.EntityCanceled));
            }
            else if (inventory.InventoryStatus == InventoryStatus.Accepted)
            {
                // Snapshot first, while the stored row still shows the accepted state.
                await AddHistoryToContext(id);
                foreach (var item in inventory.Items)
                {
                    var ingredientWarehouse = await _dbContext.GetOrCreateIngredientWarehouse(item.IngredientId, inventory.WarehouseId.Value);
                    // Takes back what acceptance added. With stock 12 and WriteoffCount 5, stock
                    // becomes 7.
                    ingredientWarehouse.Count -= item.WriteoffCount;
                    ingredientWarehouse.LastUpdated = DateTime.Now;
                }
            }
            // Local time, like the other timestamps in this controller.
            inventory.CanceledAt = DateTime.Now;
            inventory.CanceledWorkerId = Request.GetWorkerId();
            inventory.InventoryStatus = InventoryStatus.Canceled;

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        private async Task AddHistoryToContext(int inventoryId)
        {
            // Reads the saved row without tracking, so edits staged earlier in the same request
            // are not part of the snapshot.
            InventoryWriteoff current = await _dbContext.InventoryWriteoffs.AsNoTracking().Include(x => x.Items).FirstOrDefaultAsync(x => x.Id == inventoryId);

            // The snapshot is stamped now. Its items copy the counts but not the self price.
            InventoryWriteoffHistory inventoryWriteoffHistory = new InventoryWriteoffHistory()
            {
                Comment = current.Comment,
                CreatedAt = DateTime.Now,
                InventoryWriteoffId = inventoryId,
                WorkerId = current.WorkerId,
                Items = current.Items.Select(x => new InventoryWriteoffItemHistory()
                {
                    ActualCount = x.ActualCount,
                    IngredientId = x.IngredientId,
                    WarehouseCount = x.WarehouseCount,
                    WriteoffCount = x.WriteoffCount
                }).ToList()
            };

            // Only staged. The caller's SaveChangesAsync writes it, so it is lost if the caller
            // returns before saving.
            _dbContext.InventoryWriteoffHistories.Add(inventoryWriteoffHistory);
        }
    }
}
