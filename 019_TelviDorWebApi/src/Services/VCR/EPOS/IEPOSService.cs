/*
 * Defines the operations the application calls on an EPOS cash register, on top of IVCRProvider:
 * sale and refund receipts, a status check, opening and closing a shift, and Z-report info and
 * count queries.
 */
using TelviDor.VCR.Models;
using TelviDor.VCR.Params;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.VCR.EPOS
{
    public interface IEPOSService : IVCRProvider
    {
        Task<VCRResponse> MakeReceiptSaleRequest(TelviDor.WebApi.Models.VCRModel vCRModel);
        Task<VCRResponse> MakeReceiptRefundRequest(TelviDor.WebApi.Models.VCRModel vCRModel);
        /// <summary>
        /// The Z-report parameter is part of the signature, but EPOSService does not read it.
        /// </summary>
        Task<bool> CheckStatus(ZReportParam zReportParam);
        Task<VCRResponseMin> OpenZReport(OpenShiftParam openShiftParam);
        Task<TelviDor.Shared.Responses.Result<IZReportInfo>> GetZReport(ZReportInfoParam zReportInfoParam);
        Task<TelviDor.Shared.Responses.Result<CloseZReportResponse>> CloseZReport(CloseShiftParam closeShiftParam);
        Task<TelviDor.Shared.Responses.Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam);
    }
}
