/*
 * Contract for Z report handling on a given VCRDevice: reading info by report number, trying to
 * open or close, and counting reports. The worker id is optional on every call.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IVCRZReportManager
    {
        Task<Result<IZReportInfo>> GetZReportInfo(VCRDevice vCRDevice, int number, int? workerId);
        Task<Result> TryCloseZReport(VCRDevice vCRDevice, int? workerId);
        /// <summary>
        /// Opening can also take a shift id, which may be null.
        /// </summary>
        Task<Result> TryOpenZReport(VCRDevice vCRDevice, int? shiftId, int? workerId);
        Task<Result<ZReportCount>> GetZReportCount(VCRDevice vCRDevice, int? workerId);
    }
}
