/*
 * Serves list, create, update and delete requests for payment transactions through one EF Core
 * context. The list action narrows by creation day and optional workers, then returns one page
 * plus the count and amount sum of every matching row. Creating requires an open shift, which the
 * new row is tied to. Create and update both resolve the payment method through FindPaymentMethod,
 * so the row points at an existing method and does not carry the client's copy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class PaymentTransactionController : BaseController
    {
        /// <summary>
        /// Every action reads and saves through this one context, so its change tracker is shared
        /// by all steps of a request.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public PaymentTransactionController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet]
        public async Task<PaginationObjectWithTotal<PaymentTransactionsDto>> GetPaymentTransaction(int currentPage,
            int pageSize,DateTime fromDate, DateTime toDate, int createdWorkerId, int assignedToWorkerId)
        {
            // Both sides are cut to their date part, so the bounds cover whole days: fromDate 3
            // May 14:00 and toDate 5 May 09:00 keep everything created on 3, 4 and 5 May.
            var paymentTransactionsQuery = _dbContext.PaymentTransactions.Where(x =>
                x.CreatedAt.Date >= fromDate.Date && x.CreatedAt.Date <= toDate.Date);

            // A worker id of 0 means no filter on that worker.
            if (createdWorkerId != 0)
            {
                paymentTransactionsQuery = paymentTransactionsQuery.Where(x => x.CreatedWorkerId == createdWorkerId);
            }
            
            if (assignedToWorkerId != 0)
            {
                paymentTransactionsQuery =
                    paymentTransactionsQuery.Where(x => x.AssignedToWorkerId == assignedToWorkerId);
            }

            // The ordering comes before Skip and Take, so pages follow a fixed newest-first
            // sequence. Worker names and category title are read through navigations inside the
            // projection.
            var query = paymentTransactionsQuery.OrderByDescending(x => x.CreatedAt)
                .Select(x => new PaymentTransactionsDto()
                {
                    CreatedAt = x.CreatedAt,
                    AssignedToWorkerId = x.AssignedToWorkerId,
                    AssignedToWorkerName = x.AssignedToWorker.Name,
                    Amount = x.Amount,
                    Comment = x.Comment,
                    CreatedWorkerId = x.CreatedWorkerId,
                    CreatedWorkerName = x.CreatedWorker.Name,
                    PaymentTransactionCategoryItemTilte = x.PaymentTransactionCategoryItem.Title,
                    PaymentTransactionType = x.PaymentTransactionType,
                    PaymentMethod = x.PaymentMethod,
                    PaymentTransactionCategoryItemId = x.PaymentTransactionCategoryItemId,
                    Id = x.Id,
                    CategoryTitle = x.PaymentTransactionCategoryItem.Title
                });

            // Count and Sum run on the filtered query without paging, so ItemsCount and Total
            // cover all matches. Only Items is paged: page 3 of size 20 skips 40 rows and takes
            // 20. The three queries are awaited one after another because a single context runs
            // one operation at a time.
            var obj = new PaginationObjectWithTotal<PaymentTransactionsDto>
            {
                ItemsCount = await paymentTransactionsQuery.CountAsync(),
                Items = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync(),
                Total = await paymentTransactionsQuery.SumAsync(x => x.Amount)
            };

            return obj;
        }

        [HttpPost]
        public async Task<IActionResult> CreateOutcome([FromBody] CreateUpdatePaymentTransactionDto createUpdatePaymentOutcomeDto)
        {
            // A shift is open while Closed still holds DateTime.MinValue; if several are open, the
            // one with the highest Id is used.
            var shift = await _dbContext.Shifts.OrderByDescending(x => x.Id)
                .FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue);

            if (shift == null)
            {
                // Without an open shift nothing is saved and a failure result comes back with
                // status 400.
                return BadRequest(Result.CreateFail(Constants.ActiveShiftDoesntExist));
            }
            
            // CreatedAt is taken from the request as given, not from the server clock.
            var payment = new PaymentTransaction()
            {
                Amount = createUpdatePaymentOutcomeDto.Amount,
                AssignedToWorkerId = createUpdatePaymentOutcomeDto.AssignedToWorkerId,
                Comment = createUpdatePaymentOutcomeDto.Comment,
                CreatedAt = createUpdatePaymentOutcomeDto.CreatedAt,
                CreatedWorkerId = createUpdatePaymentOutcomeDto.CreatedWorkerId,
                PaymentTransactionCategoryItemId = createUpdatePaymentOutcomeDto.PaymentTransactionCategoryItemId,
                // The chosen method is stored as a link to the existing row, not inserted anew.
                PaymentMethod = await FindPaymentMethod(createUpdatePaymentOutcomeDto),
                PaymentTransactionType = createUpdatePaymentOutcomeDto.PaymentTransactionType,
                ShiftId = shift.Id
            };
            
            _dbContext.PaymentTransactions.Add(payment);
            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateOutcome([FromBody] CreateUpdatePaymentTransactionDto createUpdatePaymentOutcomeDto)
        {
            // Update changes only the fields set below; ShiftId and CreatedWorkerId keep their
            // stored values.
            var paymentTransaction = await 
                _dbContext.PaymentTransactions.FirstOrDefaultAsync(x => x.Id == createUpdatePaymentOutcomeDto.Id);

            if (paymentTransaction == null)
            {
                return NotFound();
            }

            paymentTransaction.Amount = createUpdatePaymentOutcomeDto.Amount;
            paymentTransaction.AssignedToWorkerId = createUpdatePaymentOutcomeDto.AssignedToWorkerId;
            paymentTransaction.PaymentTransactionCategoryItemId =
                createUpdatePaymentOutcomeDto.PaymentTransactionCategoryItemId;
            paymentTransaction.PaymentMethod = await FindPaymentMethod(createUpdatePaymentOutcomeDto);
            paymentTransaction.Comment = createUpdatePaymentOutcomeDto.Comment;
            paymentTransaction.PaymentTransactionType = createUpdatePaymentOutcomeDto.PaymentTransactionType;
            paymentTransaction.CreatedAt = createUpdatePaymentOutcomeDto.CreatedAt;
            // The row is already tracked from the query above; marking it Modified makes the save
            // write every column.
            _dbContext.Entry(paymentTransaction).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();
            return Ok();
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteOutcome(int id)
        {
            var paymentTransaction =
                await _dbContext.PaymentTransactions.FirstOrDefaultAsync(x => x.Id == id);

            if (paymentTransaction == null)
            {
                return NotFound();
            }
            
            // The row must be loaded first so Remove has a tracked entity; success answers 204.
            _dbContext.PaymentTransactions.Remove(paymentTransaction);
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }

        private async Task<PaymentMethod> FindPaymentMethod(CreateUpdatePaymentTransactionDto dto)
        {
            // Only the Id of the sent method is used. A null method clears the link, and an Id
            // with no matching row also yields null.
            return dto.PaymentMethod is null ? null : await _dbContext.PaymentMethods.FindAsync(dto.PaymentMethod.Id);
        }

    }
}
