/*
 * Client for DeliveryPrice entities. No BaseUrl is set, so inherited calls use the type name
 * "DeliveryPrice", while GetAll requests the fixed "deliveryPrice/all" route.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class DeliveryPriceApiService : GenericItemApiService<DeliveryPrice>, IDeliveryPriceApiService
    {
        public DeliveryPriceApiService(TelviDorHttpClient httpClient) : base(httpClient) { }

        public async Task<List<DeliveryPrice>> GetAll()
        {
            string url = $"deliveryPrice/all";

            return await _client.GetAsync<List<DeliveryPrice>>(url);
        }
    }
}
