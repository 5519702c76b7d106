/*
 * Binds the generic item service to the Order entity over TelviDorHttpClient, and adds no request
 * methods of its own.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using System.Net.Http;

namespace TelviDor.API.Services
{
    public class SalesApiService : GenericItemApiService<Order>, ISalesApiService
    {
        private readonly TelviDorHttpClient _httpClient;
        public SalesApiService(TelviDorHttpClient httpClient) : base(httpClient) => _httpClient = httpClient;
    }
}
