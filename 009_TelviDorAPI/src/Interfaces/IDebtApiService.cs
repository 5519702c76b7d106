/*
 * Looks up a customer's debt by phone and records a debt payment; both report their outcome
 * through a Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IDebtApiService
    {
        Task<Result<CustomerDebtInfo>> GetDebtByCustomerPhone(string phone);
        Task<Result> MakeDebtPayment(DebtPaymentDto debtPayment);
    }
}
