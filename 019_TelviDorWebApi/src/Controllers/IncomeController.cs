/*
 * Serves warehouse incomes over HTTP: a filtered, paged history list with totals, one income in
 * detail with its items, packings and marks, and capitalize, recapitalize and cancel actions.
 * Reads go straight to the database context as query projections, so filtering, summing and paging
 * run in the database. Writes go through the income service, and each write action also triggers
 * the synchronization sender. Recapitalizing runs cancel and then capitalize inside one
 * transaction opened on the context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Licensing;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Attributes;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    [RequireFeature(Feature.Income)]
    public class IncomeController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IFireAndForgetSynchronizationSender _fireAndForgetSynchronizationSender;
        private readonly IIncomeService _incomeService;

        public IncomeController(TelviDorDbContext dbContext, IFireAndForgetSynchronizationSender fireAndForgetSynchronizationSender, IIncomeService incomeService)
        {
            _dbContext = dbContext;
            _fireAndForgetSynchronizationSender = fireAndForgetSynchronizationSender;
            _incomeService = incomeService;
        }

        /// <summary>
        /// Builds one query from the filters and then runs it three times: once for the accepted
        /// total, once for the count and once for the page of rows.
        /// </summary>
        [HttpGet("history")]
        public async Task<PaginationObject<IncomeHistory>> GetIncomeHistory(DateTime from, DateTime to, int currentPage,
            int pageSize,
            int providerId,
            [FromQuery(Name = "i")] int[] ingredientsIdList, string searchingString)
        {
            // Only the date parts are compared and both ends are inclusive, so a from and to on
            // the same day return all of that day's incomes, whatever their time.
            var incomes = _dbContext.Incomes.Where(x => x.Created.Date >= from.Date && x.Created.Date <= to.Date);


            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                incomes = incomes.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));
            }

            // A providerId of 0, which is also what is bound when the parameter is absent, turns
            // the provider filter off.
            if (providerId != 0)
            {
                incomes = incomes.Where(x => x.ProviderId == providerId);
            }

            // Ingredient ids come from repeated query keys named i, such as ?i=3&i=7. An income
            // matches if any one of its items uses any listed ingredient, not all of them.
            if (ingredientsIdList != null && ingredientsIdList.Any())
            {
                incomes = incomes.Where(i => i.IncomeItems.Any(item => ingredientsIdList.Any(id => id == item.IngredientId)));
            }

            // ProductItemsCount sums Quantity over all items, while Total multiplies Price by
            // IncomedQuantity and skips items whose ingredient is deleted. HasOverPricedItem only
            // looks at items with a positive maximum price: a price of 12 against a maximum of 10
            // sets it, but any price against a maximum of 0 does not.
            var incomeshistory = incomes.Select(x => new IncomeHistory()
            {
                Created = x.Created,
                IncomeId = x.Id,
                WorkerFIO = x.Worker.Name,
                WorkerId = x.WorkerId,
                ProductItemsCount = x.IncomeItems.Sum(x => x.Quantity),
                ProductsCount = x.IncomeItems.Count(),
                Title = x.Title,
                ProviderName = x.ProviderId == null ? "-" : x.Provider.Name,
                Status = x.IncomeStatus,
                Total = x.IncomeItems.Where(f => !f.Ingredient.IsDeleted).Sum(t => t.Price * t.IncomedQuantity),
                HasOverPricedItem = x.IncomeItems.Where(z => z.IngredientMaxPrice > 0).Any(z => z.Price > z.IngredientMaxPrice),
                WarehouseId = x.WarehouseId.Value,
                WarehouseTitle = x.Warehouse.Title,
                IsDidox = x.DidoxDocument != null,
                Ingredients = x.IncomeItems.Where(f => !f.Ingredient.IsDeleted).Select(t => t.Ingredient.Title).OrderBy(t => t).ToList()
            });


            // Total sums only Accepted incomes across every filtered row, not just the page, and
            // ItemsCount counts all filtered incomes whatever their status. Pages start at 1, so
            // currentPage 3 with pageSize 20 skips 40 rows and takes the next 20, newest first.
            var response = new PaginationWorkerShiftObject<IncomeHistory>()
            {
                Total = await incomeshistory.Where(t => t.Status == IncomeStatus.Accepted).SumAsync(t => t.Total),
                ItemsCount = await incomes.CountAsync(),
                Items = await incomeshistory.OrderByDescending(x => x.Created).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };

            return response;
        }

        /// <summary>
        /// Returns null when no income has the given id. Each item carries its ingredient's full
        /// packing list as well as the id and title of the packing chosen on the item.
        /// </summary>
        [HttpGet("{incomeId}")]
        public async Task<IncomeDto> GetIncomeHistory(int incomeId)
        {
            var response = await _dbContext.Incomes
                .Select(i => new IncomeDto
                {
                    Id = i.Id,
                    Title = i.Title,
                    Created = i.Created,
                    WorkerId = i.WorkerId,
                    ProviderName = i.ProviderId != null ? i.Provider.Name : null,
                    ProviderId = i.ProviderId,
                    WarehouseId = i.WarehouseId.Value,
                    Warehouse = i.Warehouse.Title,
                    AcceptedWorkerName = i.Worker.Name,
                    ArticulId = i.ArticulId,
                    CanceledAt = i.CanceledAt,
                    CanceledWorkerName = i.WorkerCanceledId != null ? i.WorkerCanceled.Name : null,
                    IncomeStatus = i.IncomeStatus,
                    Didox = i.DidoxDocument != null ? new DidoxDto()
                    {
                        DidoxId = i.DidoxDocument.DidoxId,
                        HasMarking = i.DidoxDocument.HasMarking,
                        Id = i.DidoxDocument.Id,
                        Name = i.DidoxDocument.Name,
                    } : null,
                    IncomeItems = i.IncomeItems.Select(ii => new IncomeItemDto()
                    {
                        Id = ii.Id,
                        Quantity = ii.Quantity,
                        IngredientId = ii.IngredientId,
                        Price = ii.Price,
                        MaxIngredientPrice = ii.IngredientMaxPrice,
                        ArticulId = ii.ArticulId,
                        Mark = ii.Mark != null
                            ? new MarkDto()
                            {
                                Kiz = ii.Mark.Kiz,
                                Nomupak = ii.Mark.Nomupak,
                                ProductType = ii.Mark.ProductType
                            }
                            : null,
                        VatRate = ii.VatRate,
                        Ingredient = new IngredientDto()
                        {
                            Id = ii.Ingredient.Id,
                            Title = ii.Ingredient.Title,
                            UnitType = ii.Ingredient.UnitType,
                            Packages = ii.Ingredient.IngredientPackings.Select(p => new IngredientPackageDto()
                            {
                                Brutto = p.Brutto,
                                Coefficient = p.Coefficient,
                                Id = p.Id,
                                Netto = p.Netto,
                                Tare = p.Tare,
                                Title = p.Title,
                            })
                        },
                        PackagingId = ii.IngredientPackingId,
                        PackagingTitle = ii.IngredientPackingId.HasValue ? ii.IngredientPacking.Title : null
                    })
                })
                .FirstOrDefaultAsync(x => x.Id == incomeId);

            return response;
        }

        /// <summary>
        /// Any worker id sent in the body is replaced by the one from the request header before the
        /// service call.
        /// </summary>
        [HttpPost("capitalize")]
        public async Task<IActionResult> CapitalizeIncomeToWarehouse([FromBody] IncomeDto incomeDto)
        {
            incomeDto.WorkerId = GetWorkerIdFromRequestHeader();
            var result = await _incomeService.CapitializeIncome(incomeDto);

            // The synchronization sender runs before the result is checked, so it is triggered
            // when capitalizing fails as well as when it succeeds.
            _fireAndForgetSynchronizationSender.Execute();

            if (!result.IsSuccess) return BadRequest(result);

            return Ok(result);
        }

        /// <summary>
        /// Edits a capitalized income: it is cancelled and capitalized again at its own date,
        /// warehouse and provider with the items sent (an item with a quantity of 0 or less, a
        /// removed one, is left out), both in one database transaction. The worker comes from the
        /// request header.
        /// </summary>
        [HttpPut("capitalize")]
        public async Task<IActionResult> RecapitalizeIncome([FromBody] IncomeDto incomeDto)
        {
            // Leaving the method at either BadRequest disposes the transaction without committing
            // it, which rolls back whatever ran inside it.
            var workerId = GetWorkerIdFromRequestHeader();
            await using var transaction = await _dbContext.Database.BeginTransactionAsync();
            var canceled = await _incomeService.CancelIncome(incomeDto.Id, workerId);
            if (!canceled.IsSuccess) return BadRequest(canceled);

            var income = canceled.Value;
            // The ids of the cancelled income and of every item are cleared to 0 before
            // capitalizing, so none of them is passed on to the new capitalization. Date,
            // warehouse and provider are taken from the cancelled income and override whatever the
            // request sent.
            incomeDto.Id = 0;
            incomeDto.WorkerId = workerId;
            incomeDto.Created = income.Created;
            incomeDto.WarehouseId = income.WarehouseId.Value;
            incomeDto.ProviderId = income.ProviderId;
            // A title sent in the request is kept, and only a null title falls back to the
            // cancelled income's title.
            incomeDto.Title ??= income.Title;
            foreach (var item in incomeDto.IncomeItems) item.Id = 0;

            var result = await _incomeService.CapitializeIncome(incomeDto);
            if (!result.IsSuccess) return BadRequest(result);

            // The commit comes before the synchronization sender, so here synchronization is only
            // triggered after both steps succeed.
            await transaction.CommitAsync();
            _fireAndForgetSynchronizationSender.Execute();
            return Ok(result);
        }

        [HttpPut("cancel/{id:int}")]
        public async Task<IActionResult> CancelIncome(int id)
        {
            // The worker id here comes from the request extension method, not from
            // GetWorkerIdFromRequestHeader, which the other write actions use.
            var workerId = Request.GetWorkerId();
            var result = await _incomeService.CancelIncome(id, workerId);

            // As with capitalizing, synchronization is triggered before the result is checked, so
            // it runs even when cancelling fails.
            _fireAndForgetSynchronizationSender.Execute();

            if (!result.IsSuccess) return BadRequest(result);

            return Ok(result);
        }
    }
}
