using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Checks cashback tokens issued by the call center.
    /// </summary>
    public interface ICallCenterCashbackApiService
    {
        /// <summary>
        /// check call center cashback token
        /// </summary>
        /// <param name="cashbackToken"></param>
        /// <returns>cashback questionnaire</returns>
        Task<CheckCashbackResponse> CheckToken(CashbackToken cashbackToken);
    }
}
