/*
 * Fetches one page of ingredient or semi-product movements from a remote service within a date
 * range, through the shared SynchronizationHttpClient.
 */
using System;
using System.Collections.Generic;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using System.Threading.Tasks;
using System.Net.Http;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Models;

namespace TelviDor.Synchronization.Api.Services
{
    public class RemoteIncomeApiService : IRemoteIncomeApiService
    {
        private readonly SynchronizationHttpClient _client;
        public RemoteIncomeApiService(SynchronizationHttpClient synchronizationHttpClient)
        {
            _client = synchronizationHttpClient;           
        }

        public async Task<CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>> GetFoodPointReadyProductMovements(DateTime from,DateTime to, int currentPage, int pageSize, string myServerToken)
        {          
            // The range always covers whole days, so any time of day in from or to is dropped:
            // from starts at 00:00:00 and to ends at 23:59:59. Results come newest first. pageSize
            // and currentPage go through unchecked as limit and page.
            var url = $"movements/?created_range_after={from:yyyy-MM-dd}T00:00:00&created_range_before={to:yyyy-MM-dd}T23:59:59&limit={pageSize}&page={currentPage}&ordering=-created_at&token={myServerToken}";
            return await _client.GetAsync<CallCenterApiParent<IEnumerable<IngredientOrSemiProductMovementResponse>>>(url);
        }
    }
}
