/*
 * Contract for an EPOS fiscal service covering Z-report lookup, count, open and close, status
 * checks, sales, refunds and receipt lookup. Every call except GetReceiptInfo and SetBaseUri takes
 * a body derived from EPosBaseRequest.
 */
using System.Threading.Tasks;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.EPOS;

namespace TelviDor.VCR.Interfaces
{
    public interface IEPosApiService
    {
        Task<EPosZReportInfoResponse> GetZReportInfo(GetZReportInfoRequest getZReportInfoRequest);
        Task<EposGetZReportCount> GetZReportCount(EPosBaseRequest ePosBaseRequest);
        Task<ZReportResponse> OpenZReport(EPosBaseRequest ePosBaseRequest);
        Task<ZReportResponse> CloseZReport(EPosBaseRequest ePosBaseRequest);
        Task<bool> CheckStatus(EPosBaseRequest ePosBaseRequest);
        Task<EPosSaleResponse> MakeSaleRequest(EposSale eposSale);
        Task<EPosSaleResponse> MakeReceiptRefundRequest(EPosRefund receiptRefund);
        Task<EPosRecipeInfo> GetReceiptInfo(string id);
        void SetBaseUri(string baseUri);
    }
}
