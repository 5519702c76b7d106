/*
 * Declares the shift calls: opening and closing the global shift and worker shifts, reading the
 * current ones, building overall reports, and opening, closing, reading and configuring the
 * Z-report.
 */
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Interfaces
{
    public interface IShiftApiService
    {
        Task<Result<Shift>> CreateGlobalShift(CreateShiftModel createShiftModel);

        /// <summary>
        /// Takes no argument, so the shift to close is not named by the caller.
        /// </summary>
        Task<Result<Shift>> CloseGlobalShift();

        Task<Shift> GetCurrentGlobalShift();

        Task<Result<CloseShiftDto>> CloseWorkerShift(WorkerShiftRequest workerShiftRequest);

        /// <summary>
        /// Returns the report bare, whereas both worker variants wrap it in a Result.
        /// </summary>
        Task<ShiftOverallResponse> GenerateOverallGlobalShfit(int id);

        Task<Result<ShiftOverallResponse>> GenerateOverallWorkerShfit(int id);
        Task<Result<ActiveShiftExDto>> GetAppropriateShift(bool checkVCR);
        Task<ActiveShiftDto> GetCurrentWorkerShift();

        /// <summary>
        /// Takes the same id as GenerateOverallWorkerShfit and has the same return type.
        /// </summary>
        Task<Result<ShiftOverallResponse>> GenerateDetailedOverallWorkerShift(int id);

        Task<Result<ActiveShiftExDto>> OpenWorkerShift(WorkerShiftRequest workerShiftRequest);

        Task<Result> OpenZReport();

        Task<Result<ZReportInfoDto>> CloseZReport();

        Task<Result<ZReportInfoDto>> GetCurrentZReportInfo(int shiftId);
        Task<Result> IsCurrentShiftValidForClosing();

        /// <summary>
        /// Конфигурирует смену ФН
        /// </summary>
        /// <param name="shiftId">ID смены</param>
        /// <returns>Результат конфигурации</returns>
        Task<Result> ConfigureFiskalShift(int shiftId);
    }
}
