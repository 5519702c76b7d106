/*
 * Plain create, read, update and delete client for Deliver entities, routed under the "deliver"
 * path.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;

namespace TelviDor.API.Services
{
    public class DeliverApiService : GenericItemApiService<Deliver>, IDeliverApiService
    {
        public DeliverApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
            BaseUrl = "deliver";
        }
    }
}
