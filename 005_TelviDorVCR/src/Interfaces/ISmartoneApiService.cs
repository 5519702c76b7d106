/*
 * Contract for the Smartone service covering sale, refund, opening, closing and checking a shift,
 * and cash withdrawal. Separate setters supply the base address and the merchant id.
 */
using TelviDor.VCR.Models.Smartone;
using System.Threading.Tasks;

namespace TelviDor.VCR.Interfaces
{
    public interface ISmartoneApiService
    {
        Task<SmartoneSaleResponse> Sale(SmartoneSaleRequest request);
        Task<SmartoneRefundResponse> Refund(SmartoneRefundRequest request);
        Task<OpenShiftResponse> OpenShift(SmartoneOpenShiftRequest request);
        Task<CloseShiftResponse> CloseShift(SmartoneCloseShiftRequest request);
        Task<CheckShiftResponse> CheckShift(SmartoneCheckShiftRequest request);
        Task<WithdrawResponse> MakeWithdraw(WithdrawRequest withdrawRequest);
        void SetBaseUri(string baseUri);
        void SetMerchantId(string merchantId);
    }
}
