/*
 * Fetches one page of ingredient and semi-product movements for a date range and returns it
 * wrapped in CallCenterApiParent.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class CallCenterIncomeApiService : ICallCenterIncomeApiService
    {
        private readonly TelviDorHttpClient _client;
        public CallCenterIncomeApiService(TelviDorHttpClient client) => _client = client;

        public async Task<CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>> GetFoodPointMovements(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // Only the date parts are used, so the range runs from 00:00:00 on from to 23:59:59 on
            // to and covers both days whole.
            var url = $" CallCenterIncome/movements/?from={from:yyyy-MM-dd}T00:00:00&to={to:yyyy-MM-dd}T23:59:59&pageSize={pageSize}&currentPage={currentPage}";
            return await _client.GetAsync<CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>>(url);
        }
    }
}
