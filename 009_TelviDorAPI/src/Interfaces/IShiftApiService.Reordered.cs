/*
 * Declares async control of two shift levels: worker shifts, which are opened and closed with a
 * WorkerShiftRequest, and a global Shift, which is created from a CreateShiftModel and closed
 * without arguments. Z-report members open, close and inspect fiscal reporting for a shift. Most
 * operations return Result wrappers so callers can check success before using the payload.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IShiftApiService
    {
        Task<Result<ActiveShiftExDto>> OpenWorkerShift(WorkerShiftRequest workerShiftRequest);
        Task<ActiveShiftDto> GetCurrentWorkerShift();
        Task<Result<CloseShiftDto>> CloseWorkerShift(WorkerShiftRequest workerShiftRequest);
        Task<Shift> GetCurrentGlobalShift();
        Task<Result<Shift>> CreateGlobalShift(CreateShiftModel createShiftModel);
        Task<Result<Shift>> CloseGlobalShift();
        /// <summary>
        /// Returns the response unwrapped, while the two worker-shift variants below wrap theirs in
        /// Result.
        /// </summary>
        Task<ShiftOverallResponse> GenerateOverallGlobalShfit(int id);
        Task<Result<ShiftOverallResponse>> GenerateOverallWorkerShfit(int id);
        Task<Result<ShiftOverallResponse>> GenerateDetailedOverallWorkerShift(int id);
        /// <summary>
        /// checkVCR is the only input, so the caller decides per call whether the VCR check takes
        /// part.
        /// </summary>
        Task<Result<ActiveShiftExDto>> GetAppropriateShift(bool checkVCR);
        Task<Result> OpenZReport();
        Task<Result<ZReportInfoDto>> CloseZReport();
        Task<Result<ZReportInfoDto>> GetCurrentZReportInfo(int shiftId);
        Task<Result> IsCurrentShiftValidForClosing();
        Task<Result> ConfigureFiskalShift(int shiftId);
    }
}
