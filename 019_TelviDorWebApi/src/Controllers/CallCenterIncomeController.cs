/*
 * Serves paged movement records for a date range from a remote income service, and tags every
 * request with a server key. The key is read once from the injected value provider when the
 * controller is constructed and kept in a read-only property, so all requests handled by that
 * instance send the same value. A failed remote call becomes an HTTP 500 carrying an empty result
 * list instead of an exception.
 */
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class CallCenterIncomeController : BaseController
    {
        private readonly IRemoteIncomeApiService _remoteIncomeApiService;
        public string ServerKey { get; }

        public CallCenterIncomeController(IRemoteIncomeApiService remoteIncomeApiService, IRegEditValueProvider regEditValueProvider)
        {
            _remoteIncomeApiService = remoteIncomeApiService;
            // Read at construction, not per request, so the key is fixed for the controller
            // instance's lifetime.
            ServerKey = regEditValueProvider.GetUniqueServerKeyValue();
        }

        [HttpGet("movements/")]
        public async Task<CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>> GetIngredientAndSemiProductMovements(
            DateTime from, DateTime to, int currentPage, int pageSize)
        {
            try
            {
                // The dates and paging values are forwarded as received, with no range or page
                // checks in this action.
                var result = await _remoteIncomeApiService.GetFoodPointReadyProductMovements(from, to, currentPage, pageSize, ServerKey);
                return result;
            }
            catch (Exception)
            {
                // Any failure of the remote call, including invalid paging input, produces an
                // empty result with an error status, so callers can tell a failure from an
                // empty period.
                Response.StatusCode = StatusCodes.Status500InternalServerError;
                // Only Results is set, so the other members of the wrapper keep their default
                // values.
                return new CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>
                {
                    Results = Enumerable.Empty<IngredientOrSemiProductMovementResponse>()
                };
            }
        }
    }
}
