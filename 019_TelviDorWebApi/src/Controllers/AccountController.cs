/*
 * Exposes account listing, creation, update and deletion as HTTP endpoints that pass straight
 * through to IAccountService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// The money accounts (cash box, card, collection and the user's own) over IAccountService.
    /// </summary>
    public class AccountController : BaseController
    {
        private readonly IAccountService _accountService;

        public AccountController(IAccountService accountService)
        {
            _accountService = accountService;
        }

        /// <summary>
        /// Returns the list directly, with no status mapping.
        /// </summary>
        [HttpGet("all")]
        public Task<List<AccountDto>> GetAllAccounts()
        {
            return _accountService.GetAccounts();
        }

        [HttpPost]
        public async Task<IActionResult> CreateAccount(AccountDto accountDto)
        {
            Result result = await _accountService.CreateAccount(accountDto);
            // A failed service Result is returned as 400 with the same Result as body, so callers
            // see its message either way.
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateAccount(AccountDto accountDto)
        {
            Result result = await _accountService.UpdateAccount(accountDto);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteAccount(int id)
        {
            // Deletion answers 200 whatever the service reports, so callers must read IsSuccess in
            // the body.
            return Ok(await _accountService.SoftDelete(id));
        }
    }
}
