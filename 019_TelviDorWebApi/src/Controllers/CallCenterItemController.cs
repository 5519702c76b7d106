/*
 * Pulls reference data from a remote synchronization API through HTTP POST endpoints and stores it
 * locally. Most endpoints fetch a list from an API client and pass each entry to the websocket
 * CRUD service, which does the local persistence. The payment-method and hall endpoints then
 * broadcast a SignalR message to all hub clients. Menu categories and products go through the menu
 * service, and workers go through the remote worker service. The hall sync is the only path that
 * uses the database context directly: it builds halls, tables and layouts itself across two save
 * steps, and the second step depends on Ids from the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.WebApi.Hubs;
using Telvidor.Application.Contract.Services;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Synchronization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.WebApi.Controllers
{
    public class CallCenterItemController : BaseController
    {
        /// <summary>
        /// Used only by the hall sync, which reads and writes halls, tables, layouts and the global
        /// layout setting directly.
        /// </summary>
        private readonly SynchronizationDbContext _dbContext;
        private readonly ILogger<CallCenterItemController> _logger;
        /// <summary>
        /// Broadcasts change notifications to every connected hub client once a sync has finished.
        /// </summary>
        private readonly IHubContext<CommonHub> _hubContext;
        private readonly IWebEvnovikMenuService _webEvnovikMenuService;
        private readonly ISynchronizationApiClient _synchronizationApiClient;
        private readonly IRemoteWorkerSynchronizationService _remoteWorkerSynchronizationService;
        private readonly ISynchronizationWarehouseItemApiService _synchronizationWarehouseItemApiService;
        /// <summary>
        /// Persists one remote record per call; the payment method and transaction category
        /// handlers return a result whose IsSuccess the callers check.
        /// </summary>
        private readonly IWebsocketCRUDService _websocketCRUDService;

        public CallCenterItemController(SynchronizationDbContext dbContext, ILogger<CallCenterItemController> logger, IHubContext<CommonHub> hubContext,
            IWebEvnovikMenuService webEvnovikMenuService,
            ISynchronizationApiClient synchronizationApiClient, IRemoteWorkerSynchronizationService remoteWorkerSynchronizationService, ISynchronizationWarehouseItemApiService synchronizationWarehouseItemApiService, IWebsocketCRUDService websocketCRUDService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _hubContext = hubContext;
            _webEvnovikMenuService = webEvnovikMenuService;
            _synchronizationApiClient = synchronizationApiClient;
            _remoteWorkerSynchronizationService = remoteWorkerSynchronizationService;
            _synchronizationWarehouseItemApiService = synchronizationWarehouseItemApiService;
            _websocketCRUDService = websocketCRUDService;
        }

        [HttpPost("synchronize-payment-methods")]
        public async Task<IActionResult> SynchronizePaymentMethods()
        {
            var paymentMethods = await _synchronizationApiClient.GetPaymentMethods();
            foreach (var paymentMethod in paymentMethods)
            {
                var result = await _websocketCRUDService.HandlePaymentMethod(paymentMethod);
                // The first failed method stops the loop, so later methods are not handled, while
                // methods handled before it stay handled.
                if (!result.IsSuccess)
                {
                    _logger.LogError("Error while sync payment method " + result.Message);
                    break;
                }
            }

            // This is sent even after a failure, and the endpoint returns Ok either way, so
            // per-item errors show up only in the log.
            await _hubContext.Clients.All.SendAsync("PAYMENT_METHOD_CHANGED");

            return Ok();
        }

        [HttpPost("synchronize-transaction-categories")]
        public async Task<IActionResult> SynchronizeTransactionCategories()
        {

            var transactionCategories = await _synchronizationApiClient.LoadTransactionCategories();
            
            foreach (var  transactionCategory in transactionCategories)
            {
                var result = await _websocketCRUDService.HandleTransactionCategory(transactionCategory);
                // A failing category breaks out of the outer loop, so its own items and all
                // following categories are skipped.
                if (!result.IsSuccess)
                {
                    _logger.LogError("Error while sync transaction category " + result.Message);
                    break;
                    
                }

                // Items are handled only after their category succeeded; an item failure is logged
                // and the next item still runs.
                foreach (var transactionCategoryItem in  transactionCategory.Items)
                {
                    var itemCategoryResult =await _websocketCRUDService.HandleTransactionCategoryItem(transactionCategoryItem);
                    if (!itemCategoryResult.IsSuccess)
                    {
                        _logger.LogError("Error while sync transaction category " + itemCategoryResult.Message);
                    }
                }
            }

            
            // Returns Ok whether or not any category or item failed.
            return Ok();
        }
        
        [HttpPost("synchronize-warehouseitems")]
        public async Task<IActionResult> SynchronizeWarehouseItems(WarehouseItemSyncParam warehouseItemSyncParam)
        {
            // The flags are independent; when several are set the steps run in this fixed order:
            // unit types, then ingredient categories and ingredients, then recipes.
            if (warehouseItemSyncParam.SyncUnitTypes)
            {
                await SynchronizeUnitTypes();
            }

            if (warehouseItemSyncParam.SyncIngredients)
            {
                // Under the same flag, categories are handled before ingredients.
                await SynchronizeIngredientCategories();
                await SynchronizeIngredients();

            }

            if (warehouseItemSyncParam.SyncRecipes)
            {

                await SynchronizeRecipe();
            }
            

            
            // Returns Ok regardless of load or handler failures, since the helpers below log and
            // swallow them.
            return Ok();
        }

        /// <summary>
        /// Loads all ingredient categories and handles them one at a time. A load exception is
        /// logged and replaced with an empty sequence, so nothing is handled and no error reaches
        /// the caller; handler results are not inspected.
        /// </summary>
        private async Task SynchronizeIngredientCategories()
        {
            IEnumerable<WebsocketIngredientCategory> websocketIngredientCategories;
            try
            {
                websocketIngredientCategories = await _synchronizationWarehouseItemApiService.LoadIngredientCategories();
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                websocketIngredientCategories = Enumerable.Empty<WebsocketIngredientCategory>();
            }
            
            foreach (var websocketIngredientCategory in websocketIngredientCategories)
            {
                await _websocketCRUDService.HandleIngredientCategory(websocketIngredientCategory);
            }
            
        }
        
        /// <summary>
        /// Follows the same pattern for ingredients: a failed load becomes an empty sequence and
        /// handler results are ignored.
        /// </summary>
        private async Task SynchronizeIngredients()
        {
            IEnumerable<WebsocketIngredient> websocketIngredients;
            try
            {
                websocketIngredients = await _synchronizationWarehouseItemApiService.LoadIngredients();
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                websocketIngredients = Enumerable.Empty<WebsocketIngredient>();
            }
            
            foreach (var websocketIngredient in websocketIngredients)
            {
                await _websocketCRUDService.HandleIngredient(websocketIngredient);
            }
            
        }
        
        /// <summary>
        /// Follows the same pattern for unit types.
        /// </summary>
        private async Task SynchronizeUnitTypes()
        {
            IEnumerable<WebsocketUnitType> websocketUnitTypes;
            try
            {
                websocketUnitTypes = await _synchronizationWarehouseItemApiService.LoadUnitTypes();
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                websocketUnitTypes = Enumerable.Empty<WebsocketUnitType>();
            }
            
            foreach (var websocketIngredient in websocketUnitTypes)
            {
                await _websocketCRUDService.HandleUnitType(websocketIngredient);
            }
            
        }
        
        /// <summary>
        /// Follows the same pattern for recipes.
        /// </summary>
        private async Task SynchronizeRecipe()
        {
            IEnumerable<WebsocketRecipe> websocketRecipes;
            try
            {
                websocketRecipes = await _synchronizationWarehouseItemApiService.LoadRecipes();
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
                websocketRecipes = Enumerable.Empty<WebsocketRecipe>();
            }
            
            foreach (var websocketRecipe in websocketRecipes)
            {
                await _websocketCRUDService.HandleRecipe(websocketRecipe);
            }
            
        }
        
        

        [HttpPost("synchronize-workers")]
        public async Task<IActionResult> SynchronizationWorker()
        {
            // Result.Success is returned once the worker sync completes; an exception from it is
            // not caught here.
            await _remoteWorkerSynchronizationService.SynchronizeRemoteWorkers();
            return Ok(Result.Success);
        }

        [HttpPost("update-categories-and-products")]
        public async Task<IActionResult> UpdateCallCenterCategoriesAndProducts(
            [FromBody] CategoryAndProductSync syncParam)
        {
            // An exception while loading or handling the menu is logged and becomes a BadRequest
            // with no body; a returned failure result would be sent back as a BadRequest with that
            // result as its body.
            try
            {
                
                var syncResult = await SynchronizeCategoriesAndProducts(syncParam);

                return syncResult.IsSuccess ? Ok(syncResult) : (IActionResult) BadRequest(syncResult);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Что то пошло не так при синхронизации");
            }

            return BadRequest();
        }

        private async Task<Result> SynchronizeCategoriesAndProducts(CategoryAndProductSync syncParam)
        {
            // The whole menu is loaded in one call, then handed to the menu service together with
            // the UpdateImage flag, passed through unchanged.
            var webEvnovikMenu = await _synchronizationApiClient.LoadWebEvnovikMenu();

            await _webEvnovikMenuService.HandleWebEvnovikMenu(webEvnovikMenu, syncParam.UpdateImage);

            return Result.Success;
        }

        [HttpPost("synchronize-warehouses")]
        public async Task<IActionResult> SynchronizationWarehouses()
        {
            await _remoteWorkerSynchronizationService.SynchronizeRemoteWorkers();
            return Ok(Result.Success);
        }

        [HttpPost("synchronize-hall")]
        public async Task<IActionResult> SyncHallData()
        {
            // The sync only runs into an empty system: any hall not marked deleted blocks it with
            // a failure result, so existing halls are never merged or updated.
            var any = await _dbContext.Halls.AnyAsync(t => !t.IsDeleted);
            if (any)
            {
                return BadRequest(
                    Result.CreateFail("Для синхронизации залов и столов в система должна быть пуста"));
            }

            var hallData = await LoadFromWebEvnovikHallData();
            // A null here means the remote call threw and was logged in
            // LoadFromWebEvnovikHallData, so the cause is usually connectivity.
            if (hallData == null) return BadRequest(
                Result.CreateFail("Что то пошло не так (Возможно причина из за интернета)"));

            // These are loaded without the IsDeleted filter used above, so an incoming SyncId that
            // matches even a deleted hall or table aborts the sync.
            var eixstedHalls = await _dbContext.Halls.ToListAsync();
            var eixstedTables = await _dbContext.Tables.ToListAsync();

            // Holds only the halls created from this payload, so tables and layouts are matched
            // against these and never against existing halls.
            var halls = new List<Hall>();

            foreach (var item in hallData.Halls)
            {
                // A SyncId clash returns BadRequest before the first SaveChangesAsync.
                if (eixstedHalls.Any(t => t.SyncId == item.SyncId))
                {
                    _logger.LogError("Sync id error hall {SyncId}", item.SyncId);
                    return BadRequest(
                        Result.CreateFail("Что то пошло не так (Sync id unique)"));
                }

                var hall = new Hall()
                {
                    IsActive = item.IsActive,
                    IsDeleted = item.IsDeleted,
                    Percent = item.Percent,
                    Priority = item.Priority,
                    SyncId = item.SyncId,
                    Title = item.Title,
                    TableModels = new List<TableModel>()
                };
                halls.Add(hall);

                // The hall is added to the context now; its tables are attached through
                // TableModels and are inserted with it on the first save.
                _dbContext.Halls.Add(hall);
            }

            foreach (var tableDto in hallData.Tables)
            {
                // A table is matched by HallSyncId against halls from this payload only; a table
                // that points at an unknown hall aborts the sync before anything is saved.
                var hallByTable = halls.FirstOrDefault(t => t.SyncId == tableDto.HallSyncId);
                if (hallByTable == null)
                {
                    _logger.LogError("Unable find hall with id {HallId} for table {Id}", tableDto.HallSyncId,
                        tableDto.SyncId);
                    return BadRequest(
                        Result.CreateFail("Что то пошло не так"));
                }

                if (eixstedTables.Any(t => t.SyncId == tableDto.SyncId))
                {
                    _logger.LogError("Sync id error table {SyncId}", tableDto.SyncId);
                    return BadRequest(
                        Result.CreateFail("Что то пошло не так (Sync id unique)"));
                }

                hallByTable.TableModels.Add(new TableModel()
                {
                    SyncId = tableDto.SyncId,
                    IsActive = tableDto.IsActive,
                    IsDeleted = tableDto.IsDeleted,
                    Priority = tableDto.Priority,
                    Title = tableDto.Title
                });
            }

            // The single global setting is updated in place if a row exists and created otherwise;
            // only the nine colour values are copied.
            if (hallData.HallLayoutGlobalSetting != null)
            {
                var hallLayoutGlobalSetting =
                    await _dbContext.HallLayoutGlobalSetting.FirstOrDefaultAsync();

                if (hallLayoutGlobalSetting == null)
                {
                    hallLayoutGlobalSetting = new HallLayoutGlobalSetting();
                }

                
                hallLayoutGlobalSetting.HasOrderBackgroundColor = hallData.HallLayoutGlobalSetting.HasOrderBackgroundColor;
                hallLayoutGlobalSetting.HasOrderBorderBrushColor = hallData.HallLayoutGlobalSetting.HasOrderBorderBrushColor;
                hallLayoutGlobalSetting.HasOrderForegroundColor = hallData.HallLayoutGlobalSetting.HasOrderForegroundColor;
                
                hallLayoutGlobalSetting.BusyBackgroundColor = hallData.HallLayoutGlobalSetting.BusyBackgroundColor;
                hallLayoutGlobalSetting.BusyBorderBrushColor = hallData.HallLayoutGlobalSetting.BusyBorderBrushColor;
                hallLayoutGlobalSetting.BusyForegroundColor = hallData.HallLayoutGlobalSetting.BusyForegroundColor;
                
                hallLayoutGlobalSetting.EmptyBackgroundColor = hallData.HallLayoutGlobalSetting.EmptyBackgroundColor;
                hallLayoutGlobalSetting.EmptyBorderBrushColor = hallData.HallLayoutGlobalSetting.EmptyBorderBrushColor;
                hallLayoutGlobalSetting.EmptyForegroundColor = hallData.HallLayoutGlobalSetting.EmptyForegroundColor;


                // Id 0 means the instance was just created above and is not yet tracked, so it has
                // to be added. A loaded row is already tracked, and its changes are saved without
                // Add.
                if (hallLayoutGlobalSetting.Id == 0)
                {
                    _dbContext.HallLayoutGlobalSetting.Add(hallLayoutGlobalSetting);
                }
            }

            // This first save assigns database Ids to the new halls and tables. The layouts below
            // need those Ids for HallId and TableId; building the layouts before this save would
            // read Id 0.
            await _dbContext.SaveChangesAsync();

            foreach (var layoutDto in hallData.HallLayouts)
            {
                var hallByTableLayout = halls.FirstOrDefault(t => t.SyncId == layoutDto.HallSyncId);
                // A layout with an unknown hall returns BadRequest after the first save, so the
                // halls, tables and global setting from this request are already stored.
                if (hallByTableLayout == null)
                {
                    _logger.LogError("Unable find hall with id {HallId} for layout {Id}", layoutDto.HallSyncId,
                        layoutDto.SyncId);
                    return BadRequest(
                        Result.CreateFail("Что то пошло не так"));
                }

                // Each element's TableId comes from its TableSyncId, matched against the tables of
                // the same hall. For example, TableSyncId 7 matching a table saved with Id 42
                // gives 42, while a null TableSyncId or no match gives null. Type is a numeric
                // cast to the domain enum, so values map by number.
                _dbContext.HallLayouts.Add(new HallLayout()
                {
                    Comment = "",
                    HallId = hallByTableLayout.Id,
                    CreatedAt = DateTime.Now,
                    ExcludeTerminalsId = layoutDto.ExcludeTerminalsId,
                    IsActive = layoutDto.IsActive,
                    IsDeleted = layoutDto.IsDeleted,
                    LastUpdatedAt = DateTime.Now,
                    SyncId = layoutDto.SyncId,
                    HallLayoutSetting = new HallLayoutSetting()
                    {
                        SyncId = layoutDto.HallLayoutSetting.SyncId,
                        Height = layoutDto.HallLayoutSetting.Height,
                        Width = layoutDto.HallLayoutSetting.Width,
                    },
                    HallLayoutElements = layoutDto.Elements.Select(e => new HallLayoutElement()
                    {
                        Width = e.Width,
                        Height = e.Height,
                        BackgroundColor = e.BackgroundColor,
                        BorderColor = e.BorderColor,
                        Content = e.Content,
                        CornerRadius = e.CornerRadius,
                        CornerThickness = e.CornerThickness,
                        FontSize = e.FontSize,
                        ForegroundColor = e.ForegroundColor,
                        Rotation = e.Rotation,
                        SyncId = e.SyncId,
                        Type = (Domain.Enumerations.LayoutElementType) e.Type,
                        ZIndex = e.ZIndex,
                        Y = e.Y,
                        X = e.X,
                        TableId = e.TableSyncId == null ? (int?) null : hallByTableLayout.TableModels
                            .FirstOrDefault(t => t.SyncId == e.TableSyncId.Value)?.Id,
                    }).ToList(),
                });
            }

            // The second save inserts the layouts with their settings and elements.
            await _dbContext.SaveChangesAsync();
            
            // Tells all hub clients to reload tables; this is reached only after both saves
            // succeeded.
            await _hubContext.Clients.All.SendAsync("ReloadTables");

            return Ok(Result.Success);
        }

        /// <summary>
        /// Wraps the remote call so that any exception is logged and turned into null, which
        /// SyncHallData reports as a failure result.
        /// </summary>
        private async Task<WebEvnovikHallDataDto> LoadFromWebEvnovikHallData()
        {
            try
            {
                return await _synchronizationApiClient.GetHallData();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Что то пошло не так при попытке получить данные с web evnovik");
            }

            return null;
        }
    }
}
