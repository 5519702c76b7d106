/*
 * Lists warehouse movements from a remote service and mirrors cancel and accept actions into the
 * local database. The list and detail reads come from IMovementApiService. Detail rows get titles
 * from local ingredients, and their action flags depend on whether the destination warehouse is
 * the local desktop. Cancel and accept each open a local transaction, apply the change locally
 * first, then send the same action to the remote service, and commit only when both steps succeed.
 * If either step fails, the method returns before the commit, so disposing the transaction rolls
 * back the local change. The remote calls go through helpers that turn exceptions into failed
 * Result values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using Telvidor.Application.Common;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Contract.Services.Price;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;


namespace TelviDor.WebApi.Controllers
{
    public class MovementController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<MovementController> _logger;
        private readonly IMovementApiService _movementApiService;
        private readonly IMovementService _movementService;
        private readonly ISynchronizationMovementService _synchronizationMovementService;
        private readonly IIngredientPriceCalculator _ingredientPriceCalculator;
        private readonly IFireAndForgetService _fireAndForgetService;


        public MovementController(TelviDorDbContext dbContext, ILogger<MovementController> logger, IMovementApiService movementApiService, IMovementService movementService, ISynchronizationMovementService synchronizationMovementService, IIngredientPriceCalculator ingredientPriceCalculator, IFireAndForgetService fireAndForgetService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _movementApiService = movementApiService;
            _movementService = movementService;
            _synchronizationMovementService = synchronizationMovementService;
            _ingredientPriceCalculator = ingredientPriceCalculator;
            _fireAndForgetService = fireAndForgetService;
        }
        
        [HttpGet]
        public async Task<IActionResult> GetMovements(DateTime fromDate, DateTime toDate, int currentpage, int pageSize)
        {
            // If the remote call throws, GetServerMovements returns an empty page, so this action
            // still answers 200 with no items rather than an error.
            var serverResult = await GetServerMovements(fromDate, toDate, currentpage, pageSize);
            var infinityRows = new List<MovementDisplay>();
            foreach (var serverResultItem in serverResult.Items)
            {
                // Each remote row is projected into MovementDisplay. The source warehouse comment
                // becomes Comment, and the numeric status is cast straight to the domain enum, so
                // the two enums must keep matching values.
                var row = new MovementDisplay()
                {
                    Comment = serverResultItem.FromWarehouseComment,
                    CanceledAt = serverResultItem.CanceledAt,
                    Status = (Domain.Enumerations.MovementStatus) serverResultItem.Status,
                    AcceptedAt = serverResultItem.AcceptedAt,
                    CreatedAt = serverResultItem.CreatedAt,
                    Id = serverResultItem.Id,
                    FromWarehouse = serverResultItem.FromWarehouse,
                    ToWarehouse = serverResultItem.ToWarehouse,
                    Total = serverResultItem.Total,
                };
                infinityRows.Add(row);
            }

            // The item count and total come from the server response unchanged, not recounted from
            // the rows built here.
            var result = new PaginationObjectAndTotal<MovementDisplay>()
            {
                Items = infinityRows,
                ItemsCount = serverResult.ItemsCount,
                Total = serverResult.Total,
            };

            return Ok(result);
        }
        [HttpGet("{id}")]
        public async Task<IActionResult> GetMovement(int id)
        {
            var serverMovement =
                await _movementApiService.GetMovement(id);

            // A null from the remote service gives a 400 with no body.
            if (serverMovement == null)
                return BadRequest();

            foreach (var item in serverMovement.Items)
            {
                // The id in the remote item is matched against the local ArticulId, and this runs
                // one query per item. With no local match, the title becomes null.
                var ingregientLocal =
                    await _dbContext.Ingredients.FirstOrDefaultAsync(x => x.ArticulId == item.IngredientId);

                item.IngredientTitle = ingregientLocal?.Title;
                // The packing title, when a packing is present, takes precedence over the unit
                // type title.
                item.UnitTypeTitle = item.IngredientPacking != null ? item.IngredientPacking.Title : item.UnitTypeTitle;
            }

            var isLocalDesktop = _synchronizationMovementService.IsWarehouseLocalDesktop(serverMovement.ToWarehouse);
            // The non-short-circuit & still evaluates both sides. Example: for status InProcess at
            // the local desktop, CanCancel is true; for Ready at the local desktop, both CanCancel
            // and CanAccept are true; for any status elsewhere, both are false.
            serverMovement.CanCancel = (serverMovement.Status == Domain.Enumerations.MovementStatus.Ready || 
                                        serverMovement.Status == Domain.Enumerations.MovementStatus.InProcess) & isLocalDesktop;

            serverMovement.CanAccept = serverMovement.Status == Domain.Enumerations.MovementStatus.Ready &
                                       isLocalDesktop;
            serverMovement.ToWarehouseLocal = isLocalDesktop;

            return Ok(serverMovement);
        }
        [HttpPut("cancel/{id}")]
        public async Task<IActionResult> CancelMovement(int id)
        {
            // The route id is the remote movement id. The local row is found by its ArticulId, and
            // its own Id is what the local service receives.
            var localMovement = await _dbContext.Movements.FirstOrDefaultAsync(t => t.ArticulId == id);

            if (localMovement == null)
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            
            // The transaction spans the local cancel and the remote request. Each early return
            // disposes it uncommitted, which rolls back the local cancel.
            await using var transaction = await _dbContext.Database.BeginTransactionAsync();

            var result = await _movementService.CancelMovement(localMovement.Id, GetWorkerIdFromRequestHeader());
            if (!result.IsSuccess)
                return BadRequest(result);
            
            // The remote service is given the worker's ArticulId, not the local worker id that
            // came from the header.
            var worker = await _dbContext.Workers.FindAsync(GetWorkerIdFromRequestHeader());
            var acceptResponse = await MakeCancelRequest(id, worker.ArticulId);

            // This check runs after the local cancel succeeded. A remote failure therefore undoes
            // the local cancel through the uncommitted transaction.
            if (!acceptResponse.IsSuccess)
                return BadRequest(acceptResponse);
            
            await transaction.CommitAsync();

            return Ok(Result.Success);
        }
        [HttpPut("accept/{id}")]
        public async Task<IActionResult> AcceptMovement(int id)
        {
            // Acceptance starts from the remote copy of the movement, not from a local row.
            var serverMovement =
                await _movementApiService.GetMovement(id);

            if (serverMovement == null)
                return BadRequest();
            
            var worker = await _dbContext.Workers.FindAsync(GetWorkerIdFromRequestHeader());
            
            await using var transaction = await _dbContext.Database.BeginTransactionAsync();
            
            // WorkerId is set to the worker's remote ArticulId before the local accept uses the
            // movement object.
            serverMovement.WorkerId = worker.ArticulId;
            
            var result = await _synchronizationMovementService.AcceptMovement(serverMovement);
            if (!result.IsSuccess)
                return BadRequest(result);

            // The remote accept is sent only after the local accept succeeded. If it fails, the
            // method returns without committing, so the local accept is discarded.
            var acceptResponse = await MakeAcceptRequest(id, worker.ArticulId);

            if (!acceptResponse.IsSuccess)
                return BadRequest(acceptResponse);
            
            await transaction.CommitAsync();
            
            return Ok(Result.Success);
        }
        /// <summary>
        /// The service takes pageSize before currentPage, which is the reverse of this method's own
        /// parameter order.
        /// </summary>
        private async Task<MovementPagedResponseResult> GetServerMovements(DateTime fromDate, DateTime toDate,
            int currentPage,
            int pageSize)
        {
            try
            {
                var serverResult =
                    await _movementApiService.GetMovements(fromDate, toDate, pageSize, currentPage);
                return serverResult;
            }
            catch (Exception ex)
            {
                // On any exception, this returns an empty page with ItemsCount and Total left at
                // their defaults.
                return new MovementPagedResponseResult()
                {
                    Items = Enumerable.Empty<SynchronizationMovement>(),
                };
            }
        }
        private async Task<Result> MakeAcceptRequest(int id, int workerId)
        {
            try
            {
                var response = await _movementApiService.AcceptMovement(id, workerId);
                // A failed remote response keeps the server's error code and message in the
                // Result.
                return response.Success ? Result.Success : 
                    Result.CreateFail(response.ErrorCode, response.Error);
            }
            catch (Exception ex)
            {
                // Exceptions are logged in full and reduced to a generic SomethingWentWrong
                // failure, so callers only ever receive a Result.
                _logger.LogError(ex.ToString());
                return Result.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так при отправке запроса");
            }
        }
        private async Task<Result> MakeCancelRequest(int id, int workerId)
        {
            try
            {
                var response = await _movementApiService.CancelMovement(id, workerId);
                return response.Success ? Result.Success : 
                    Result.CreateFail(response.ErrorCode, response.Error);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
                return Result.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так при отправке запроса");
            }
        }
    }
}
