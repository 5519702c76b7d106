/*
 * Contract for the YesPos fiscal service covering status, receipt sale and refund, and Z-report
 * open, close, info and count. Results come wrapped in YesPosSaleResponseBase<T> except for
 * CheckStatus, which returns a bool, and OpenZReport, which returns its own type. GetZReportInfo
 * and GetZReportCount take the same request type.
 */
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.YesPos;
using System.Threading.Tasks;

namespace TelviDor.VCR.Interfaces
{
    public interface IYesPosApiService
    {
        Task<bool> CheckStatus(YesPosRequestBase yesPosRequestBase);
        Task<YesPosSaleResponseBase<YesPosSaleResponse>> MakeReceiptSaleRequest(YesPosSaleRequest yesPosSaleRequest);

        Task<YesPosSaleResponseBase<YesPosSaleResponse>> MakeReceiptRefundRequest(
            YesPosRefundRequest yesPosRefundRequest);
        
        Task<YesPosZReportRespose> OpenZReport(YesPosRequestBase yesPosRequestBase);

        Task<YesPosSaleResponseBase<CloseZReportResponse>> CloseZReport(YesPosRequestBase yesPosRequestBase);

        Task<YesPosSaleResponseBase<YesPosZReportInfo>> GetZReportInfo(
            YesPosGetZReportInfo yesPosRequestBase);

        Task<YesPosSaleResponseBase<ZReportCount>> GetZReportCount(YesPosGetZReportInfo yesPosRequestBase);

        void SetBaseUri(string baseUri);
    }
}
