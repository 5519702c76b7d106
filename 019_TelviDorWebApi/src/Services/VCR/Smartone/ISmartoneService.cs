/*
 * Defines the operations the application calls on a SmartOne cash register, on top of
 * IVCRProvider. These are shift queries, opening and closing a shift, a status check, sale and
 * refund receipts, and a withdrawal that takes its merchant id as a separate argument.
 */
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Smartone;
using TelviDor.VCR.Params;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.VCR.Smartone
{
    public interface ISmartoneService : IVCRProvider
    {
        Task<Shared.Responses.Result<IZReportInfo>> GetZReport(ZReportInfoParam zReportInfoParam);
        Task<VCRResponseMin> OpenZReport(OpenShiftParam openShiftParam);
        Task<Shared.Responses.Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam);
        Task<Shared.Responses.Result<CloseZReportResponse>> CloseZReport(CloseShiftParam closeShiftParam);
        Task<bool> CheckStatus(ZReportParam zReportParam);
        /// <summary>
        /// Unlike the other operations, the merchant id is not part of the request object and is
        /// passed in beside it.
        /// </summary>
        Task<Shared.Responses.Result<WithdrawResponse>> MakeWidthdraw(WithdrawRequest withdrawRequest, string merchantId);
        Task<VCRResponse> MakeReceiptSaleRequest(Models.VCRModel vcrModel);
        Task<VCRResponse> MakeReceiptRefundRequest(Models.VCRModel vcrModel);
    }
}
