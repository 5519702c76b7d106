/*
 * Contract for VCR operations: opening, closing and checking Z reports, refunds, sales from the
 * desktop or from external orders, and reading report info and counts. Z report calls take a
 * ZReportParam, while sales and refunds are keyed by order id.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models;
using TelviDor.WebApi.Services.VCR;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IVCRManager
    {
        Task<VCRResponseMin> OpenZReport(ZReportParam zReportParam);
        Task<Result<CloseZReportResponse>> CloseZReport(ZReportParam zReportParam);
        Task<bool> CheckStatus(ZReportParam zReportParam);
        Task<Result<OrderVCRRefund>> Refund(int orderId);
        /// <summary>
        /// A desktop sale also names the VCRDevice to use.
        /// </summary>
        Task<VCRResponse> SaleFromDesktop(int orderId, VCRDevice vCRDevice);
        Task<VCRResponse> SaleFromExternal(int orderId);
        Task<Result<IZReportInfo>> GetZReportInfo(ZReportParam zReportParam);
        Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam);
    }
}
