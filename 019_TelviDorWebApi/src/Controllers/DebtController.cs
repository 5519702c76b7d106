/*
 * Serves the HTTP endpoints for customer order debts. They list open debts and recorded payments,
 * record, edit and delete single payments against one debt, look up a customer's total debt by
 * phone, and spread one lump payment across all of a customer's open debts. Every write first
 * resolves the worker's shift through IShiftQueryService, then stamps the shift id on the payment
 * row or checks it against the row. This limits edits and deletes to the shift that created the
 * payment. Whenever a payment is added, changed or removed, the debt's FullyPaid flag is
 * recomputed from the sum of its payment rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Attributes;
using TelviDor.WebApi.Extenstions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// Every action in this controller sits behind the RequireFeature attribute for the Debt
    /// licensing feature.
    /// </summary>
    [RequireFeature(Shared.Licensing.Feature.Debt)]
    public class DebtController : BaseController
    {
        /// <summary>
        /// Used directly by every action; the multi-step writes rely on it tracking loaded entities
        /// until SaveChangesAsync writes them.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<DebtController> _logger;
        /// <summary>
        /// Each write action asks this for the worker's shift and returns BadRequest with that
        /// result when it is not successful.
        /// </summary>
        private readonly IShiftQueryService _shiftService;

        public DebtController(TelviDorDbContext dbContext, ILogger<DebtController> logger, IShiftQueryService shiftService)
        {
            _dbContext = dbContext;
            _logger = logger;
            _shiftService = shiftService;
        }

        /// <summary>
        /// Returns every debt not marked FullyPaid, with no paging, optionally narrowed by a phone
        /// substring.
        /// </summary>
        [HttpGet("unpayed-debt")]
        public async Task<IEnumerable<OrderDebtDto>> GetUnpayedOrderDebts(string phoneNumber)
        {
            var query = _dbContext.OrderDebts
                .Where(x => !x.FullyPaid)
                .Include(x => x.Customer)
                .AsQueryable();

            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                // EF.Functions.ILike is PostgreSQL's case-insensitive LIKE; the surrounding %
                // turns it into a substring match, so "123" matches any phone containing 123.
                query = query.Where(x => EF.Functions.ILike(x.Customer.PhoneNumber, $"%{phoneNumber}%"));
            }

            // The projection runs as SQL, so PayedAmount is summed in the database; a debt of 100
            // with payments of 30 and 20 yields DebtAmount 100 and PayedAmount 50.
            var result = await query
                .Select(x => new OrderDebtDto
                {
                    CustomerId = x.CustomerId,
                    CustomerName = x.Customer.FIO,
                    CustomerPhoneNumber = x.Customer.PhoneNumber,
                    DebtAmount = x.Amount,
                    Id = x.Id,
                    PayedAmount = x.PayedOrderDebts.Sum(f => f.Amount),
                    Created = x.Created
                })
                .ToListAsync();

            return result;
        }

        /// <summary>
        /// Pages payment rows whose Created falls between from and to inclusive, newest first, with
        /// optional worker and phone filters.
        /// </summary>
        [HttpGet("payed-debt-list")]
        public async Task<PaginationObject<PayedDebtOpeartion>> GetPayedDebts(DateTime from, DateTime to, int workerId, string customerPhone, int currentPage, int pageSize)
        {
            var result = new PaginationObject<PayedDebtOpeartion>();
            // Remainder is the debt's current balance over all its payments, not the balance right
            // after this payment: for a debt of 100 paid 30 then 50, both rows show 20.
            var query = _dbContext.PayedOrderDebts
                .AsNoTracking()
                .Where(x => x.Created >= from && x.Created <= to)
                .Select(x => new PayedDebtOpeartion
                {
                    Created = x.Created,
                    CustomerName = x.OrderDebt.Customer.FIO,
                    CustomerPhoneNumber = x.OrderDebt.Customer.PhoneNumber,
                    Id = x.Id,
                    PayedDebtAmount = x.Amount,
                    PaymentMethodId = x.PaymentMethod.Id,
                    PaymentMethodTitle = x.PaymentMethod.Title,
                    WorkerId = x.WorkerId,
                    WorkerName = x.Worker.Name,
                    DebtAmount = x.OrderDebt.Amount,
                    OrderDebtId = x.OrderDebtId,
                    Remainder = x.OrderDebt.Amount - x.OrderDebt.PayedOrderDebts.Sum(f => f.Amount),
                });

            // A workerId of 0 means no worker filter is applied.
            if (workerId != default)
            {
                query = query.Where(x => x.WorkerId == workerId);
            }

            if (!string.IsNullOrWhiteSpace(customerPhone))
            {
                // Filtering after the projection still translates to SQL, because
                // CustomerPhoneNumber maps to OrderDebt.Customer.PhoneNumber.
                query = query.Where(x => EF.Functions.ILike(x.CustomerPhoneNumber, $"%{customerPhone}%"));
            }

            // Pages are numbered from 1: currentPage 3 with pageSize 20 skips 40 rows and takes
            // the next 20.
            var pagedData = await query.OrderByDescending(x => x.Created)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            result.Items = pagedData;
            // A second query counts the whole filtered set rather than the page, so the client can
            // work out the number of pages.
            result.ItemsCount = await query.CountAsync();

            return result;
        }


        /// <summary>
        /// Records one payment against the debt named by OrderDebtId in the body, refusing amounts
        /// of zero or less and any overpayment.
        /// </summary>
        [HttpPost("{orderDebtId}/create-payed-debt")]
        public async Task<IActionResult> CreatePayedDebt(PayedDebtDto payedDebtDto)
        {
            var workerId = GetWorkerIdFromRequestHeader();

            if (payedDebtDto.Amount <= 0)
            {
                return BadRequest();
            }

            // The existing payments are loaded with the debt so the amount already paid can be
            // summed in memory.
            var debt = await _dbContext.OrderDebts.Include(x => x.PayedOrderDebts).FirstOrDefaultAsync(x => x.Id == payedDebtDto.OrderDebtId);

            if (debt == null)
            {
                return NotFound();
            }

            var paymentMethod = await _dbContext.PaymentMethods.FirstOrDefaultAsync(t => t.Id == payedDebtDto.PaymentMethodId);

            var activeShiftResult = await _shiftService.GetAppropriateShift(workerId);
            if (!activeShiftResult.IsSuccess)
            {
                return BadRequest(activeShiftResult);
            }

            var alreadyPayedAmount = debt.PayedOrderDebts.Sum(x => x.Amount);

            // Example: for a debt of 100 with 70 already paid, paying 30 marks it FullyPaid,
            // paying 20 leaves it open, and paying 40 is rejected before anything is written.
            if (alreadyPayedAmount + payedDebtDto.Amount == debt.Amount)
            {
                debt.FullyPaid = true;
                // Marking the debt Modified makes the SaveChangesAsync below write the flag in the
                // same transaction as the new payment row.
                _dbContext.Entry(debt).State = EntityState.Modified;
            }
            else if (alreadyPayedAmount + payedDebtDto.Amount > debt.Amount)
            {
                return BadRequest();
            }

            try
            {
                using var transaction = await _dbContext.Database.BeginTransactionAsync();

                // The shift id stamped here is what UpdatePayedDebt and DeletePayedDebt compare
                // against. Created uses local server time, the same clock the date range in
                // GetPayedDebts is compared with.
                var payedDebt = new PayedOrderDebt
                {
                    Amount = payedDebtDto.Amount,
                    OrderDebtId = payedDebtDto.OrderDebtId,
                    PaymentMethodId = payedDebtDto.PaymentMethodId,
                    WorkerId = workerId,
                    Created = DateTime.Now,
                    WorkerShiftId = activeShiftResult.Value.Id,
                };

                _dbContext.PayedOrderDebts.Add(payedDebt);
                await _dbContext.SaveChangesAsync();

                await transaction.CommitAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while try to pay debt");
                // A failure while saving still returns 200 with Result.Fail as the body, so
                // callers must inspect the body.
                return Ok(Result.Fail);
            }

            return Ok(Result.Success);
        }

        /// <summary>
        /// Changes the amount and payment method of an existing payment, but only within the shift
        /// that recorded it.
        /// </summary>
        [HttpPut("{orderDebtId}/update-payed-debt")]
        public async Task<IActionResult> UpdatePayedDebt(PayedDebtDto payedDebtDto)
        {
            var workerId = Request.GetWorkerId();

            if (payedDebtDto.Amount <= 0)
            {
                return BadRequest(Result.Fail);
            }

            var debt = await _dbContext.OrderDebts.Include(x => x.PayedOrderDebts).FirstOrDefaultAsync(x => x.Id == payedDebtDto.OrderDebtId);

            if (debt == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // The payment being edited is left out of the sum, so the new amount is checked only
            // against the other payments. For a debt of 100 with 60 paid elsewhere, changing a 30
            // payment to 40 sets FullyPaid, while changing it to 45 is rejected.
            var alreadyPayedAmount = debt.PayedOrderDebts.Where(x => x.Id != payedDebtDto.Id).Sum(x => x.Amount);

            if (alreadyPayedAmount + payedDebtDto.Amount > debt.Amount)
            {
                return BadRequest(Result.Fail);
            }

            var activeShiftResult = await _shiftService.GetAppropriateShift(workerId);
            if (!activeShiftResult.IsSuccess)
            {
                return BadRequest(activeShiftResult);
            }

            // The flag is set on the tracked debt here but is written only if the checks below
            // pass and SaveChangesAsync runs.
            debt.FullyPaid = (alreadyPayedAmount + payedDebtDto.Amount) == debt.Amount;

            // Matching on both ids means a payment id belonging to another debt is reported as not
            // found.
            var existedPayed = await _dbContext.PayedOrderDebts.FirstOrDefaultAsync(x => x.Id == payedDebtDto.Id && x.OrderDebtId == payedDebtDto.OrderDebtId);

            if (existedPayed == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // A payment recorded in any shift other than the worker's current one cannot be
            // changed.
            if (existedPayed.WorkerShiftId != activeShiftResult.Value.Id)
            {
                return BadRequest(Result.CreateFail(Constants.UnableChangeDebtPayment_WorkerShiftChanged));
            }

            existedPayed.Amount = payedDebtDto.Amount;
            existedPayed.PaymentMethodId = payedDebtDto.PaymentMethodId;

            // One save writes both the edited payment and the debt's FullyPaid flag.
            await _dbContext.SaveChangesAsync();

            return Ok();
        }

        /// <summary>
        /// Removes a payment recorded in the worker's current shift and recomputes the debt's
        /// FullyPaid flag from the remaining payments.
        /// </summary>
        [HttpDelete("payed-debt/{id}")]
        public async Task<IActionResult> DeletePayedDebt(int id)
        {
            var workerId = GetWorkerIdFromRequestHeader();

            var shiftResponse = await _shiftService.GetAppropriateShift(workerId);

            if (!shiftResponse.IsSuccess)
            {
                return BadRequest(shiftResponse);
            }

            var existedPayed = await _dbContext.PayedOrderDebts.FirstOrDefaultAsync(x => x.Id == id);

            if (existedPayed.WorkerShiftId != shiftResponse.Value.Id)
            {
                return BadRequest(Result.CreateFail(Constants.UnableDeleteDebtPayment_WorkerShiftChanged));
            }

            var debt = await _dbContext.OrderDebts
                .Include(x => x.PayedOrderDebts)
                .FirstOrDefaultAsync(x => x.Id == existedPayed.OrderDebtId);

            // totalAmount becomes the sum after removal: with payments of 60 and 40 on a debt of
            // 100, deleting the 40 leaves 60, so FullyPaid is cleared.
            var totalAmount = debt.PayedOrderDebts.Sum(x => x.Amount);
            totalAmount -= existedPayed.Amount;

            if (totalAmount == debt.Amount)
            {
                debt.FullyPaid = true;
            }
            else if (totalAmount < debt.Amount)
            {
                debt.FullyPaid = false;
            }
            else if (totalAmount > debt.Amount)
            {
                return BadRequest();
            }

            _dbContext.PayedOrderDebts.Remove(existedPayed);
            await _dbContext.SaveChangesAsync();
            // Records the worker, amount and payment method of the removed payment once the
            // deletion is saved.
            _logger.LogError($"Delete debt payment {id} by workerId {workerId} sum {existedPayed.Amount} methodId = {existedPayed.PaymentMethodId}");

            return NoContent();
        }

        [HttpGet("by-customer-phone/{phoneNumber}")]
        public async Task<IActionResult> GetDebtByCustomerPhone([FromRoute] string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return BadRequest("Phone number is required.");
            }

            // The route value carries the number without its leading plus, which is added here
            // before an exact comparison with the stored number.
            phoneNumber = "+" + phoneNumber;

            // Soft-deleted customers are skipped, and unlike the list endpoints the match is exact
            // rather than a substring.
            var customer = await _dbContext.Customers
                .Where(x => !x.IsDeleted)
                .FirstOrDefaultAsync(x => x.PhoneNumber == phoneNumber);

            if (customer == null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // DebtAmount comes from the context extension GetCustomerTotalDebtAmount for this
            // customer.
            var customerAdditionalInfo = new CustomerDebtInfo
            {
                DebtAmount = await _dbContext.GetCustomerTotalDebtAmount(customer.Id),
                FIO = customer.FIO,
                Id = customer.Id,
            };

            return Ok(Result<CustomerDebtInfo>.CreateSuccess(customerAdditionalInfo));
        }

        /// <summary>
        /// Spreads one lump payment over the customer's open debts. Any exception, including an
        /// amount that cannot be placed, rolls everything back and returns BadRequest with
        /// Result.Fail.
        /// </summary>
        [HttpPost("pay")]
        public async Task<IActionResult> MakePayment([FromBody] DebtPaymentDto debtPaymentDto)
        {
            var workerId = GetWorkerIdFromRequestHeader();
            var activeShiftResult = await _shiftService.GetAppropriateShift(workerId);
            if (!activeShiftResult.IsSuccess)
            {
                return BadRequest(activeShiftResult);
            }

            try
            {
                // Both saves inside MakeDebtPaymentInner run under this transaction, so the new
                // payment rows and the flag updates commit or roll back together.
                using var transaction = await _dbContext.Database.BeginTransactionAsync();
                await MakeDebtPaymentInner(debtPaymentDto, activeShiftResult.Value.Id, workerId);
                await transaction.CommitAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong while pay debt");
                return BadRequest(Result.Fail);
            }

            return Ok(Result.Success);
        }

        /// <summary>
        /// Allocates the amount to open debts in priority order. It throws when the amount is zero
        /// or less, or when it exceeds the customer's total open balance. A payment smaller than
        /// that balance is accepted and leaves later debts open.
        /// </summary>
        private async Task MakeDebtPaymentInner(DebtPaymentDto debtPaymentDto, int shiftId, int workerId)
        {
            var paymentAmount = debtPaymentDto.Amount;
            // Only this customer's open debts are read, with PayedAmount summed in SQL; the Any
            // check yields 0 for a debt that has no payments.
            var debts = await _dbContext.OrderDebts
                .Where(f => !f.FullyPaid)
                .Where(f => f.CustomerId == debtPaymentDto.CustomerId)
                .Select(f => new
                {
                    f.Id,
                    f.Created,
                    f.DueDate,
                    f.Amount,
                    PayedAmount = f.PayedOrderDebts.Any() ? f.PayedOrderDebts.Sum(t => t.Amount) : 0
                })
                .ToListAsync();

            var now = DateTime.Now;
            var newPayedDebts = new List<PayedOrderDebt>();

            // Debts with a due date come first, earliest due date first, because the key is 0 for
            // them and 1 for undated debts. Ties, and the undated debts, are ordered by creation
            // time.
            foreach (var debt in debts
                .OrderBy(f => !f.DueDate.HasValue ? 1 : 0)
                .ThenBy(f => f.DueDate)
                .ThenBy(f => f.Created))
            {
                if (paymentAmount <= 0)
                {
                    break;
                }

                // остаток is the debt's unpaid balance; a debt already covered but not yet flagged
                // is skipped.
                var остаток = debt.Amount - debt.PayedAmount;
                if (остаток <= 0)
                {
                    continue;
                }

                // Example: 150 paid against balances of 100 and 80 gives the first debt 100 and
                // the second 50. paymentAmount then reaches 0, the loop stops, and the second debt
                // stays open.
                var toPay = Math.Min(paymentAmount, остаток);
                var payedDebt = new PayedOrderDebt
                {
                    Amount = toPay,
                    Created = now,
                    OrderDebtId = debt.Id,
                    WorkerShiftId = shiftId,
                    PaymentMethodId = debtPaymentDto.PaymentMethodId,
                    WorkerId = workerId,
                };

                _dbContext.PayedOrderDebts.Add(payedDebt);
                newPayedDebts.Add(payedDebt);
                paymentAmount -= toPay;
            }

            // Throwing before any save lets MakePayment roll back. For example, paying 200 against
            // a total open balance of 180 leaves 20 unplaced and fails.
            if (debtPaymentDto.Amount <= 0 || paymentAmount > 0)
            {
                throw new InvalidOperationException("Payment amount does not match the open debt of the customer");
            }

            await _dbContext.SaveChangesAsync();

            // Reloads every debt read above together with its payments, now including the rows
            // just saved. FullyPaid is recomputed from each debt's sum, and a debt whose payments
            // reach or exceed its amount counts as paid.
            var idList = debts.Select(t => t.Id).ToArray();
            var affectedDebts = await _dbContext.OrderDebts.Include(f => f.PayedOrderDebts).Where(f => idList.Contains(f.Id)).ToListAsync();

            foreach (var affectedDebt in affectedDebts)
            {
                affectedDebt.FullyPaid = affectedDebt.PayedOrderDebts.Sum(t => t.Amount) >= affectedDebt.Amount;
            }

            // Change tracking means only the FullyPaid flags that actually changed are written.
            await _dbContext.SaveChangesAsync();
        }
    }
}
