/*
 * Adds nothing of its own: every call comes from the generic base, and unlike ProviderApiService
 * this constructor sets no BaseUrl.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;

namespace TelviDor.API.Services
{
    public class ProductPriceScheduleApiService : GenericItemApiService<ProductPriceSchedule>, IProductPriceScheduleApiService
    {
        public ProductPriceScheduleApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
        }
    }
}
