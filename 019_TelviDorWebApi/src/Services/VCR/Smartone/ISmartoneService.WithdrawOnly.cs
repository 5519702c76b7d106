/*
 * Extends IVCRProvider with one async withdraw call that takes a request and a merchant id string
 * and returns a wrapped WithdrawResponse.
 */
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models.Smartone;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.VCR.Smartone
{
    public interface ISmartoneService : IVCRProvider
    {
        Task<Result<WithdrawResponse>> MakeWidthdraw(WithdrawRequest withdrawRequest, string merchantId);
    }
}
