/*
 * Exposes maintenance endpoints for ingredient price recalculation, duplicate-article checks,
 * activation keys, synchronization, websocket restart and relay control. Each action delegates to
 * an injected service, the database context or a store resolved per request. The key flow is
 * switching the organization's synchronization type: the current type is read from the registry
 * value provider, all stored data is pushed through the synchronization sender, and every syncable
 * table is checked for pending changes. Only after all checks pass is the new type written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Activation;
using TelviDor.WebApi.Services.SynchronizationServer;
using TelviDor.WebApi.Stores;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Price;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ServerActivationDtoEx = TelviDor.Shared.DTO.ServerActivationDtoEx;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;


namespace TelviDor.WebApi.Controllers
{
    public class MagicController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IAppDeviceService _appDeviceService;
        private readonly ILogger<MagicController> _logger;
        private readonly IIngredientPriceCalculator _ingredientPriceCalculator;
        /// <summary>
        /// Shared by the initial-sync endpoint and the type switch; its LastError403 flag is read
        /// right after SendAllStoredData to choose the error code.
        /// </summary>
        private readonly ISynchronizationSender _initialSynchronizationService;
        private readonly IServerActivationService _serverActivationService;
        private readonly IRegEditValueProvider _regEditValueProvider;

        public MagicController(
            TelviDorDbContext dbContext,
            IAppDeviceService appDeviceService,
            ILogger<MagicController> logger,
            IIngredientPriceCalculator ingredientPriceCalculator,
            ISynchronizationSender initialSynchronizationService,
            IServerActivationService serverActivationService, IRegEditValueProvider regEditValueProvider)
        {
            _dbContext = dbContext;
            _appDeviceService = appDeviceService;
            _logger = logger;
            _ingredientPriceCalculator = ingredientPriceCalculator;
            _initialSynchronizationService = initialSynchronizationService;
            _serverActivationService = serverActivationService;
            _regEditValueProvider = regEditValueProvider;
            
        }

        [HttpGet("re")]
        public async Task<IActionResult> Re()
        {
            // Loads every ingredient id, deleted ones included, so the calculator recomputes
            // average self price and dependent recipes across the whole catalogue.
            var ingrediens = await _dbContext.Ingredients.Select(t => t.Id).ToListAsync();
            await _ingredientPriceCalculator.UpdateIngredientsAverageSelfPriceAndRelatedRecipes(ingrediens);
            return Ok("OK");
        }

        [HttpGet("p-id")]
        public async Task<IActionResult> ValidateExternal()
        {
            // Products with ArticulId 0 or below are excluded; grouping and counting run in the
            // database, e.g. three products with ArticulId 5 yield {Key 5, Count 3}.
            var dupls = await _dbContext.Products.Where(t => t.ArticulId > 0).GroupBy(t => t.ArticulId)
                .Select(t => new { Key = t.Key, Count = t.Count() }).ToListAsync();
            // The Count > 1 filter runs in memory on the materialized list, leaving only article
            // ids shared by several products.
            return Ok(dupls.Where(t => t.Count > 1));
        }

        [HttpGet("key")]
        public IActionResult GetActivationKey()
        {
            var result = _regEditValueProvider.GetUniqueClientKeyValue();
            return Ok(new { key = result});
        }
        
        [HttpGet("server-key")]
        public IActionResult GetServerActivationKey()
        {
            var result = _regEditValueProvider.GetUniqueServerKeyValue();
            return Ok(new { key = result });
        }
        
        [HttpGet("server-state")]
        public IActionResult GetServerKeyStatus()
        {
            var result = _serverActivationService.ServerActivation;
            return Ok(result);
        }

        [HttpGet("recheck-key")]
        public async Task<IActionResult> RecheckServerActivationKey()
        {
            // The remote check runs first; its result is copied field by field into the extended
            // DTO along with the subscription plan.
            var fromServer = await _serverActivationService.CheckActivationKeyFromRemoteServer();
            var subPlan = await _appDeviceService.GetSubscriptionPlan();
            // IsSuccess is always true here; errors from the remote check travel only in
            // ErrorMessage and the expiry fields.
            return Ok(new Result<ServerActivationDtoEx>
            {
                IsSuccess = true,
                Value = new ServerActivationDtoEx
                {
                    ActiveTo = fromServer.ActiveTo,
                    AdditionalTimeRemain = fromServer.AdditionalTimeRemain,
                    DaysRemain = fromServer.DaysRemain,
                    ErrorMessage = fromServer.ErrorMessage,
                    ServerAcivationExpired = fromServer.ServerAcivationExpired,
                    SubscriptionPlan = subPlan.IsSuccess ? subPlan.Value : SubscriptionPlan.Free,
                    HasDebt = fromServer.HasDebt,
                    ResultSourceType = fromServer.ResultSourceType
                }
            });
        }

        [HttpPost("initial-sync")]
        public async Task IntialSync()
        {
            await _initialSynchronizationService.SendAllStoredData();
        }

        [HttpPost("type")]
        public async Task<IActionResult> ChangeApplicationType(ChangeSyncTypeDto changeSyncTypeDto)
        {
            _logger.LogInformation("Попытка сменить тип организации на {Type}", changeSyncTypeDto.SynchronizationType);
            var orgTypeFromRegEdit = _regEditValueProvider.GetApplicationSynchronizationType();
            // A blank value, "0" or "offline" means Offline and "online" means Online; any other
            // string, including the "online_new" written below, is read as OnlineV2.
            var currentType =
                string.IsNullOrWhiteSpace(orgTypeFromRegEdit) || orgTypeFromRegEdit == "0" || orgTypeFromRegEdit == "offline"
                    ? SynchronizationType.Offline
                    : orgTypeFromRegEdit == "online"
                        ? SynchronizationType.Online
                        : SynchronizationType.OnlineV2;

            // Requesting the current type is rejected before any data is sent.
            if (currentType == changeSyncTypeDto.SynchronizationType)
            {
                return BadRequest(Result.CreateFail("Одинаковый тип"));
            }

            // Stored data is sent even when switching to Offline, so a failed send blocks every
            // switch, either here or at the later check.
            var sendResult = await _initialSynchronizationService.SendAllStoredData();
            // For non-Offline targets the table checks run first, and only when CanChangeSyncType
            // passes does the send result decide. Switching to Offline skips the table checks.
            if (changeSyncTypeDto.SynchronizationType != SynchronizationType.Offline
                && (!await CanChangeSyncType() || !sendResult.IsSuccess))
            {
                // A 403 from the last send maps to a dedicated error code; any other failure maps
                // to the generic one.
                sendResult.ErrorCode = _initialSynchronizationService.LastError403
                    ? Constants.UnableChangeOrgType_WebEvnovikReturn403Error
                    : Constants.SomethingWentWrong;
                return BadRequest(sendResult);
            }

            // These strings are the registry values the read above parses; an enum value without a
            // mapping throws ArgumentException.
            var orgTypeToSet = changeSyncTypeDto.SynchronizationType switch
            {
                SynchronizationType.Offline => "offline",
                SynchronizationType.Online => "online",
                SynchronizationType.OnlineV2 => "online_new",
                _ => throw new ArgumentException()
            };

            // Reached only when the target is Offline and the send failed, because other targets
            // with a failed send already returned.
            if (!sendResult.IsSuccess)
            {
                sendResult.ErrorCode = _initialSynchronizationService.LastError403
                    ? Constants.UnableChangeOrgType_WebEvnovikReturn403Error
                    : Constants.SomethingWentWrong;
                return BadRequest(sendResult);
            }

            // The registry is written only after data was sent and checks passed; a failed write
            // leaves the old type in place.
            try
            {
                _regEditValueProvider.SetOrganizationType(orgTypeToSet);
            }
            catch (System.Security.SecurityException e)
            {
                _logger.LogError(e, "Error while try to change org type");
                return BadRequest(Result.CreateFail(Constants.UnableChangeOrgType_RegeditAccessFailed));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error while try to change org type");
                return BadRequest(Result.CreateFail(Constants.SomethingWentWrong));
            }
            
            _logger.LogInformation("Организации успешно изменился на {Type}", changeSyncTypeDto.SynchronizationType);
            return sendResult.IsSuccess ? Ok(sendResult) : BadRequest(sendResult);
        }

        private async Task<bool> CanChangeSyncType()
        {
            // Each entry pairs a table label used in the log with its check. Labels and checks
            // line up by position.
            var syncChecks = new (string table, Func<Task<bool>> checkSync)[]
            {
                ("Сотрудники", AllSynced<Worker>),
                ("Ед. измерения", AllSynced<UnitType>),
                ("Счета", AllSynced<Account>),
                ("Продукты", AllSynced<Product>),
                ("Категории продуктов", AllSynced<ProductCategory>),
                ("Ингредиенты", AllSynced<Ingredient>),
                ("Категории ингредиентов", AllSynced<IngredientCategory>),
                ("Рецепты", AllSynced<Recipe>),
                ("Категории транзакций", AllSynced<PaymentTransactionCategory>),
                ("Элементы категорий транзакций", AllSynced<PaymentTransactionCategoryItem>),
                ("Методы оплаты", AllSynced<PaymentMethod>),
                ("Поставщики", AllSynced<Provider>),
                ("Упаковки ингредиентов", IngredientPackingSynced),
                ("Избранные продукты", AllSynced<FavoriteProduct>),
            };

            var notSynced = new List<string>();
            // Every check runs even after one fails, so the log lists all unsynced tables, not
            // just the first.
            foreach (var (table, checkSync) in syncChecks)
            {
                var isSynced = await checkSync();
                if (isSynced)
                {
                    continue;
                }

                LogError(table);
                notSynced.Add(table);
            }

            return notSynced.Count == 0;
        }

        /// <summary>
        /// A row blocks the switch while its NeedSync flag is set. AllAsync is true for an empty
        /// table, so an empty table never blocks the switch.
        /// </summary>
        private async Task<bool> AllSynced<T>() where T : class, INeedSync =>
            await _dbContext.Set<T>().AllAsync(t => !t.NeedSync);

        private async Task<bool> IngredientPackingSynced()
        {
            // Packings whose ingredient is marked deleted are ignored, so their pending flags do
            // not block the switch.
            var result = await _dbContext.IngredientPackings.Where(t => !t.Ingredient.IsDeleted)
                .AllAsync(t => !t.NeedSync);
            return result;
        }

        private void LogError(string tableName)
        {
            _logger.LogError("Не удалось синхронизировать {TableName}", tableName);
        }
        /// <summary>
        /// Reconnects the running websocket to the call-centre server; one that was never started
        /// (websockets off) is not started here.
        /// </summary>
        [HttpGet("restart-ws")]
        public async Task<IActionResult> RestartWebsocket([FromServices] WebSocketClientProvider webSocketClientProvider)
        {
            if (!webSocketClientProvider.IsRunning)
            {
                // Returns the failure result instead of starting a client that was never run.
                return BadRequest(Result.Fail);
            }

            await webSocketClientProvider.Reconnect();
            return Ok(Result.Success);
        }

        [HttpGet("relay/{channelId}")]
        public IActionResult ManageRelay([FromServices] RelayStore relayStore,
            [FromRoute] int channelId, [FromQuery] bool on = false)
        {
            
            // The query flag defaults to false, so a request without ?on=true turns the channel
            // off.
            if (on)
                relayStore.TurnOn(channelId);
            else
                relayStore.TurnOff(channelId);
            return Ok();
        }
        /// <summary>
        /// A literal segment takes precedence over the {channelId} parameter in routing, so
        /// relay/start reaches this action rather than ManageRelay.
        /// </summary>
        [HttpGet("relay/start")]
        public IActionResult StartRelay([FromServices] RelayStore relayStore)
        {
            // Start is invoked on every call; whether repeated calls are harmless depends on
            // RelayStore.
            relayStore.Start();
            return Ok();
        }
    }
}
