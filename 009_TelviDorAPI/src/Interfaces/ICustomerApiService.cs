/*
 * Declares customer lookup by phone, text search, a phone-existence check and customer creation.
 * SearchCustomers takes a limit that defaults to 7 when the caller omits it.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ICustomerApiService
    {
        Task<Customer> GetCustomerFullInfo(string phoneNumber);
Task<List<Customer>> SearchCustomers(string query, int limit = 7);
Task<bool> CheckPhoneExists(string phoneNumber);
Task<Customer> CreateCustomer(Customer customer);
    }
}
