/*
 * Declares one call that turns a customer order DTO into a customer-and-address pair.
 */
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Models;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ICustomerHandleService
    {
        Task<CustomerAndAddress> HandleCustomer(CustomerOrderDto customerOrderDto);
    }
}
