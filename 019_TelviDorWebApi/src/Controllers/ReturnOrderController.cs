/*
 * Exposes HTTP endpoints that list, view and cancel order returns, reading and writing through the
 * EF Core context. The list endpoint builds one projected query and reuses it for a closed-return
 * sum, a row count and one page of rows. Cancellation loads a return with its ingredient lines and
 * payment, requires the caller's current shift to be the shift that recorded it, marks it
 * canceled, and adds each line's consumed count back to its ingredient warehouse stock. A static
 * semaphore runs cancellations one at a time within the process.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class ReturnOrderController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<ReturnOrderController> _logger;
        /// <summary>
        /// Supplies the shift that the requesting worker currently belongs to, which decides
        /// whether they may cancel a return.
        /// </summary>
        private readonly IShiftService _shiftService;

        public ReturnOrderController(TelviDorDbContext dbContext,
            ILogger<ReturnOrderController> logger,
            IShiftService shiftService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _shiftService = shiftService;
        }

        [HttpGet]
        public async Task<PaginationObjectAndTotal<GetReturnOrderDto>> Get(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // Filters on date parts only, so both ends of the range are inclusive whole days; a
            // return at 23:59 on the "to" day is included.
            var query = _dbContext.OrderReturns
                   .Where(x => x.ReturnDate.Date >= from.Date && x.ReturnDate.Date <= to.Date)
                   .Select(x => new GetReturnOrderDto
                   {
                       ReturnDate = x.ReturnDate,
                       Id = x.Id,
                       ReturnAmount = x.OrderReturnPayment != null ? x.OrderReturnPayment.Amount : 0,
                       CreatedBy = x.CreatedBy.Name,
                       ReturnToWarehouse = x.ReturnToWarehouse,
                       CreatedById = x.CreatedById,
                       OrderId = x.OrderId,
                       Reason = x.Reason,
                       Status = x.Status,
                       WorkerShiftId = x.WorkerShiftId
                   });

            // Sums only Closed returns across the whole date range, not just the returned page,
            // and counts a return with no payment as 0.
            var total = await query.Where(t => t.Status == Domain.Enumerations.OrderReturnStatus.Closed).SumAsync(t => t.ReturnAmount);

            // Paging is 1-based: currentPage 3 with pageSize 20 skips 40 rows and returns rows 41
            // to 60, newest first.
            var result = new PaginationObjectAndTotal<GetReturnOrderDto>
            {
                ItemsCount = await query.CountAsync(),
                Items = await query.OrderByDescending(x => x.ReturnDate)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync(),
                Total = total
            };

            return result;
        }

        /// <summary>
        /// Static so that every request shares it, since a controller instance is created per
        /// request; an initial count of 1 lets only one cancellation run at a time in this process.
        /// </summary>
        private static SemaphoreSlim _slim = new SemaphoreSlim(1);

        [HttpDelete("{Id}")]
        public async Task<IActionResult> Cancel(int id)
        {
            try
            {
                await _slim.WaitAsync();
                int workerId = GetWorkerIdFromRequestHeader();
                var data = await _dbContext.OrderReturns
                    .Include(t => t.OrderReturnIngredientLines)
                    .Include(t => t.OrderReturnPayment)
                    .FirstOrDefaultAsync(t => t.Id == id);

                if (data is null)
                    return BadRequest(Result.CreateFail(Constants.EntityNotFound));

                if (data.Status == Domain.Enumerations.OrderReturnStatus.Canceled)
                    return BadRequest(Result.CreateFail(Constants.EntityCanceled));


                // The shift service may return a failure result, which is passed back to the
                // caller unchanged.
                var appropriateShift = await _shiftService.GetAppropriateShift(workerId);

                if (!appropriateShift.IsSuccess)
                {
                    return BadRequest(appropriateShift);
                }

                // A return can be canceled only from the same shift that recorded it.
                if (appropriateShift.Value.Id != data.WorkerShiftId)
                {
                    return BadRequest(Result.CreateFail(Constants.UnableCancelReturnOrder_WorkerShiftChanged));
                }


                // These changes stay in memory until the save below, so the early returns above
                // leave the record unchanged.
                data.Status = Domain.Enumerations.OrderReturnStatus.Canceled;
                data.CanceledById = workerId;
                data.CanceledDate = DateTime.Now;

                // Loads every referenced warehouse row in one query and keys it by id for lookup
                // in the loop.
                var iwsId = data.OrderReturnIngredientLines.Select(t => t.IngredientWarehouseId).ToArray();
                Dictionary<int, IngredientWarehouse> iws = await _dbContext.IngredientWarehouses
                    .Where(t => iwsId.Contains(t.Id))
                    .ToDictionaryAsync(t => t.Id);

                // Every ingredient line puts its consumed count back into stock; a warehouse id
                // shared by two lines receives both amounts, because the dictionary holds one
                // tracked entity per id.
                foreach (var line in data.OrderReturnIngredientLines)
                {
                    var iw = iws[line.IngredientWarehouseId];
                    iw.Count += line.TotalConsumeCount;
                }

                // One save commits the status change and all stock increases together.
                await _dbContext.SaveChangesAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Smth went wrong while cancel returnorderDocument");
            }
            finally
            {
                // Runs on every path, including early returns, so the next cancellation can
                // proceed.
                _slim.Release();
            }
            return Ok(Result.Success);
        }

        [HttpGet("{id}")]
        public async Task<GetReturnOrderDetailedDto> Get(int id)
        {
            // Projects the header, names and payment method title with the product lines in one
            // query.
            var returnOrder = _dbContext.OrderReturns
            .Where(t => t.Id == id)
            .Select(t => new GetReturnOrderDetailedDto
            {
                Data = new GetReturnOrderExDto
                {
                    CanceledAt = t.CanceledDate,
                    CanceledBy = t.CanceledById.HasValue ? t.CanceledBy.Name : null,
                    CanceledById = t.CanceledById,
                    CreatedBy = t.CreatedBy.Name,
                    CreatedById = t.CreatedById,
                    Id = t.Id,
                    OrderId = t.OrderId,
                    PaymentMethod = t.OrderReturnPayment != null ? t.OrderReturnPayment.PaymentMethod.Title : null,
                    Reason = t.Reason,
                    ReturnAmount = t.OrderReturnPayment != null ? t.OrderReturnPayment.Amount : 0,
                    ReturnDate = t.ReturnDate,
                    ReturnToWarehouse = t.ReturnToWarehouse,
                    Status = t.Status,
                    WorkerShiftId = t.WorkerShiftId
                },
                LineItems = t.OrderReturnLines.Select(i => new ReturnOrderLineDto
                {
                    Amount = i.Amount,
                    Price = i.Price,
                    Product = i.Product.Title,
                    ProductId = i.ProductId,
                    Quantity = i.Quantity
                })
            });

            // Returns null when no return has this id.
            var result = await returnOrder.FirstOrDefaultAsync();

            return result;
        }
    }
}
