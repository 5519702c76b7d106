/*
 * Serves cash transaction reads and writes over HTTP. Every write takes the acting worker from the
 * worker-id header, stamps it onto the request object and runs the service call. It then starts a
 * synchronization through the fire-and-forget sender before turning the result into Ok or
 * BadRequest. Cashbox withdrawals go to a separate withdraw service, and all other shift cashbox
 * types go to the transaction service.
 */
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    public class TransactionController : BaseController
    {
        private readonly ITransactionService _transactionService;
        private readonly IFireAndForgetSynchronizationSender _fireAndForgetSynchronizationSender;
        private readonly IWidthdrawTransactionService _widthdrawTransactionService;

        public TransactionController(
            ITransactionService transactionService,
            IFireAndForgetSynchronizationSender fireAndForgetSynchronizationSender,
            IWidthdrawTransactionService widthdrawTransactionService)
        {
            _transactionService = transactionService;
            _fireAndForgetSynchronizationSender = fireAndForgetSynchronizationSender;
            _widthdrawTransactionService = widthdrawTransactionService;
        }

        [HttpGet("{id}")]
        public async Task<Result<TransactionDto>> GetTransactions(int id)
        {
            var result = await _transactionService.GetTransaction(id);

            return result;
        }

        /// <summary>
        /// The query object is bound from the query string and passed through, and the service does
        /// the paging and filtering.
        /// </summary>
        [HttpGet]
        public async Task<PaginationObjectTransactionObject<TransactionDto>> GetTransactions(
            [FromQuery] GetTransactionQuery getTransactionQuery)
        {
            var result = await _transactionService.GetTransactions(getTransactionQuery);

            return result;
        }

        [HttpPost("cashbox")]
        public async Task<IActionResult> CreateShiftCashboxTransaction(
            [FromHeader(Name = "worker-id")] int id,
            [FromBody] CreateShiftTransactionDto createShiftTransactionDto)
        {
            // The header value overwrites any WorkerId sent in the body, so the body cannot choose
            // the worker.
            createShiftTransactionDto.WorkerId = id;

            // Declared as the base Result so that either service's return value can be assigned to
            // it.
            Result result;
            // Only the WithDraw type uses the withdraw service, and every other type falls to the
            // else branch.
            if (createShiftTransactionDto.TransactionType == Domain.Enumerations.PaymentTransactionType.WithDraw)
            {
                 result = await _widthdrawTransactionService.MakeTransaction(createShiftTransactionDto);
            }
            else
            {
                result = await _transactionService.CreateShiftCashboxTransaction(createShiftTransactionDto);
            }

            // Called without await and whether or not the operation succeeded, so a failed write
            // still starts a sync.
            _fireAndForgetSynchronizationSender.Execute();

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPost]
        public async Task<IActionResult> CreateDefaultTransaction(
            [FromHeader(Name = "worker-id")] int id,
            [FromBody] CreateUpdateAccountTransactionDto createShiftTransactionDto)
        {
            // Follows the same header rule as the cashbox create, though the parameter name
            // differs and the body is an account transaction DTO.
            createShiftTransactionDto.WorkerId = id;

            var result = await _transactionService.CreateDefaultTransaction(createShiftTransactionDto);
            _fireAndForgetSynchronizationSender.Execute();

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPut("cashbox")]
        public async Task<IActionResult> UpdateShiftCashboxTransaction(
            [FromHeader(Name = "worker-id")] int id,
            [FromBody] UpdateTransactionDto updateShiftTransactionDto)
        {
            updateShiftTransactionDto.WorkerId = id;

            // Shift cashbox updates use a different service method from the default updates below,
            // but both get the same worker stamping and sync.
            var result = await _transactionService.UpdateShfitTransaction(updateShiftTransactionDto);
            _fireAndForgetSynchronizationSender.Execute();

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateCashboxTransaction(
            [FromHeader(Name = "worker-id")] int id,
            [FromBody] CreateUpdateAccountTransactionDto updateShiftTransactionDto)
        {
            updateShiftTransactionDto.WorkerId = id;

            var result = await _transactionService.UpdateDefaultTransaction(updateShiftTransactionDto);
            _fireAndForgetSynchronizationSender.Execute();

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }

        [HttpDelete("{id}/cancel")]
        public async Task<IActionResult> CancelTransaction([FromHeader(Name = "worker-id")]int workerId, [FromRoute] int id)
        {
            // The route id selects the transaction and the header supplies the worker, and the
            // sync runs before the result is checked.
            var result = await _transactionService.CancelTransaction(id, workerId);
            _fireAndForgetSynchronizationSender.Execute();

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }
    }
}
