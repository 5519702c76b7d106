/*
 * Declares getting an order number string for an order type, plus a LoadInitial call that takes no
 * arguments.
 */
using TelviDor.Domain.Entities;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderNumberProvider
    {
        Task<string> GetOrderNumber(OrderType orderType);
        Task LoadInitial();
    }
}
