/*
 * Contract for one kind of VCR device, identified by VCRType. It looks up, opens, closes, counts
 * and checks Z reports, and sends sale or refund receipts built as a VCRModel. SetBaseUri sets the
 * address it works against.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models;
using TelviDor.VCR.Params;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services.VCR;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IVCRProvider
    {
        Task<Result<IZReportInfo>> GetZReport(ZReportInfoParam zReportInfoParam);
        /// <summary>
        /// Opening and closing take their own shift parameter types, while counting and status
        /// checks reuse ZReportParam.
        /// </summary>
        Task<VCRResponseMin> OpenZReport(OpenShiftParam openShiftParam);
        Task<Result<CloseZReportResponse>> CloseZReport(CloseShiftParam closeShiftParam);
        Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam);
        Task<bool> CheckStatus(ZReportParam zReportParam);
        Task<VCRResponse> MakeReceiptSaleRequest(VCRModel vcrModel);

        Task<VCRResponse> MakeReceiptRefundRequest(VCRModel vcrModel);
        void SetBaseUri(string baseUri);
        VCRType VCRType { get; }
    }
}
