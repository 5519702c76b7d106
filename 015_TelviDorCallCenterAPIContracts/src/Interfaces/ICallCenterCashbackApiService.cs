/*
 * Declares async cashback operations: checking a CashbackToken yields a CheckCashbackResponse,
 * while completing an order with cashback and returning cashback each report a bool.
 */
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterCashbackApiService
    {
        Task<CheckCashbackResponse> CheckToken(CashbackToken cashbackToken);
        Task<bool> CompleteOrderWithCashback(CashbackAndToken cashbackAndToken);
        Task<bool> ReturnCashback(ReturnCashback returnCashback);
    }
}
