/*
 * Adds two customer lookups to the generic item service for Customer. One looks up by order id and
 * returns a CustomerDTO, and the other looks up by phone number and returns the full Customer.
 * Both use the client held by the base class.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class CustomerApiService : GenericItemApiService<Customer>, ICustomerApiService
    {
        public CustomerApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<CustomerDTO> GetCustomerInfo(int orderId)
        {
            var url = $"customer/customer-info/{orderId}";
            return await _client.GetAsync<CustomerDTO>(url);
        }

        public async Task<Customer> GetCustomerFullInfo(string phoneNumber)
        {
            var url = $"customer/customer-full-info/{phoneNumber}";
            return await _client.GetAsync<Customer>(url);
        }
    }
}
