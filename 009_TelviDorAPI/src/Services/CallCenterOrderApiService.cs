using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using System;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    /// <summary>
    /// Order lookups for the call center on the main API client.
    /// </summary>
    public class CallCenterOrderApiService : ICallCenterOrderApiService
    {
        private readonly TelviDorHttpClient _client;

        public CallCenterOrderApiService(TelviDorHttpClient client) => _client = client;

        /// <summary>
        /// Fire-and-forget trigger: the reply is awaited only so transport errors surface, and its
        /// content is ignored.
        /// </summary>
        public async Task CheckNewCreatedOrder()
        {
            var url = $"callcenterorder/check-new-order";
            await _client.GetAsync(url);
        }

        public async Task<PaginationObject<CallCenterFilteredOrderDto>> FilterOrder(string orderNumber, string customerPhoneNumber, int currentPage, int pageSize)
        {
            // Empty filters are still sent as empty parameters; the phone number is escaped, so a
            // '+' in it reaches the server as a '+'.
            var url = $"callcenterorder/filter-order?orderNumber={orderNumber}&customerPhoneNumber={Uri.EscapeDataString(customerPhoneNumber ?? string.Empty)}&currentPage={currentPage}&pageSize={pageSize}";
            return await _client.GetAsync<PaginationObject<CallCenterFilteredOrderDto>>(url);
        }
    }
}
