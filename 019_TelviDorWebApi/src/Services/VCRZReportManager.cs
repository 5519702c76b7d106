/*
 * Runs shift (Z-report) operations for a VCRDevice through IVCRManager. Each public method first
 * asks the database whether a VCR is configured and returns a failure if not. It then builds a
 * ZReportParam from the device URL, merchant id and the worker's name, calls the manager, logs the
 * JSON reply and adjusts error codes. A reply message of "cannot connect card" becomes error code
 * 50022 in every operation. Exceptions are logged and replaced by a failed result. Opening a shift
 * also reads back the Z-report number and stores it on the WorkerShift row.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.YesPos;
using Telvidor.Application.Extensions;
using TelviDor.WebApi.Services.VCR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public class VCRZReportManager : IVCRZReportManager
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IVCRManager _vCRManager;
        private readonly ILogger<VCRZReportManager> _logger;

        public VCRZReportManager(TelviDorDbContext dbContext, IVCRManager vCRManager, ILogger<VCRZReportManager> logger)
        {
            _dbContext = dbContext;
            _vCRManager = vCRManager;
            _logger = logger;
        }

        public async Task<Result> TryOpenZReport(VCRDevice vCRDevice, int? shiftId, int? workerId)
        {
            // The configuration check runs before any device call. The failure is created as
            // Result<YesPosZReportInfo> but returned as the base Result.
            var isVcrConfigured = await _dbContext.IsVCRConfigured();

            if (!isVcrConfigured)
            {
                return Result<YesPosZReportInfo>.CreateFail(Constants.TerminalWasNotConfiguredForTheFiscalModule);
            }

            try
            {
                // This runs a database query for the worker's name before the device is contacted.
                var zReportParam = await GenerateZReportParam(vCRDevice, workerId);
                VCRResponseMin result = await _vCRManager.OpenZReport(zReportParam);

                _logger.LogInformation("VCR RESPOSNSE OPEN Z REPORT {JSON}", JsonConvert.SerializeObject(result));

                if (result.Success)
                {
                    // The number is stored only when the open succeeded, a shiftId was given and
                    // the info lookup also succeeded. If the lookup fails, the shift row stays
                    // unchanged while the open is still reported as successful.
                    if (shiftId != null)
                    {
                        Result<IZReportInfo> vcrInfo = await _vCRManager.GetZReportInfo(zReportParam);

                        if (vcrInfo.IsSuccess)
                        {
                            // If no shift has this id, FindAsync yields null and the next line
                            // throws. The catch then returns SomethingWentWrong even though the
                            // register has already opened the shift.
                            WorkerShift shift = await _dbContext.WorkerShifts.FindAsync(shiftId);
                            shift.FiskalZReportId = vcrInfo.Value.Number;

                            await _dbContext.SaveChangesAsync();
                        }
                    }
                }

                // The error code becomes 50022 when Error equals "cannot connect card" and keeps
                // the device's code otherwise. The chained assignment also writes that code back
                // into result. The device's Error text becomes Message.
                return new Result { ErrorCode = result.ErrorCode = result.Error == "cannot connect card" ? 50022 : result.ErrorCode, IsSuccess = result.Success, Message = result.Error };
            }
            catch (Exception e)
            {
                _logger.LogError("Something went wrong while open z report {0}", e.ToString());
            }

            // This line is reached only after an exception, because every other path returns
            // inside the try.
            return Result.CreateFail(Constants.SomethingWentWrong);
        }

        public async Task<Result> TryCloseZReport(VCRDevice vCRDevice, int? workerId)
        {
            var isVcrConfigured = await _dbContext.IsVCRConfigured();

            if (!isVcrConfigured)
            {
                return Result<YesPosZReportInfo>.CreateFail(Constants.TerminalWasNotConfiguredForTheFiscalModule);
            }

            try
            {
                var zReportParam = await GenerateZReportParam(vCRDevice, workerId);
                var result = await _vCRManager.CloseZReport(zReportParam);

                _logger.LogInformation("VCR RESPOSNSE CLOSE Z REPORT {JSON}", JsonConvert.SerializeObject(result));

                // The checks for 27 and 26 test the original result.ErrorCode, so they take
                // priority over the 50022 mapping. For example, the message "cannot connect card"
                // with code 27 ends as SmartOne_MakeWithdrawToCloseShift.
                var errorCode = result.ErrorCode;
                if (result.Message == "cannot connect card")
                {
                    errorCode = 50022;
                }

                if (result.ErrorCode == 27)
                {
                    errorCode = Constants.SmartOne_MakeWithdrawToCloseShift;
                }

                if (result.ErrorCode == 26)
                {
                    errorCode = Constants.SmartOne_UnableCloseShift_ThisShiftHasNoDocument;
                }

                result.ErrorCode = errorCode;
                result.Message = result.Message;

                // The manager's own result object is returned after being changed in place.
                return result;
            }
            catch (Exception e)
            {
                _logger.LogError("Something went wrong while close z report {0}", e.ToString());
            }

            return Result<YesPosZReportInfo>.CreateFail(Constants.SomethingWentWrong);
        }

        public async Task<Result<IZReportInfo>> GetZReportInfo(VCRDevice vCRDevice, int number, int? workerId)
        {
            var isVcrConfigured = await _dbContext.IsVCRConfigured();

            if (!isVcrConfigured)
            {
                return Result<IZReportInfo>.CreateFail(Constants.TerminalWasNotConfiguredForTheFiscalModule);
            }

            try
            {
                // Here number selects which report to fetch. The other operations leave it at 0.
                var zReportParam = await GenerateZReportParam(vCRDevice, workerId, number);
                var result = await _vCRManager.GetZReportInfo(zReportParam);

                _logger.LogInformation("VCR GetZReportInfo Z REPORT {0}", JsonConvert.SerializeObject(result));

                result.ErrorCode = result.Message == "cannot connect card" ? 50022 : result.ErrorCode;
                return result;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Something went wrong while get z report");
            }

            // Unlike the other operations, this failure carries no message constant.
            return Result<IZReportInfo>.CreateFail();
        }

        public async Task<Result<ZReportCount>> GetZReportCount(VCRDevice vCRDevice, int? workerId)
        {
            var isVcrConfigured = await _dbContext.IsVCRConfigured();

            if (!isVcrConfigured)
            {
                return Result<ZReportCount>.CreateFail(Constants.TerminalWasNotConfiguredForTheFiscalModule);
            }

            try
            {
                var zReportParam = await GenerateZReportParam(vCRDevice, workerId);
                var result = await _vCRManager.GetVCRReportCount(zReportParam);

                _logger.LogInformation("VCR RESPOSNSE GetZReportCount {0}", JsonConvert.SerializeObject(result));

                result.ErrorCode = result.Message == "cannot connect card" ? 50022 : result.ErrorCode;
                return result;
            }
            catch (Exception e)
            {
                _logger.LogError("Something went wrong while GetZReportCount {0}", e.ToString());
            }

            return Result<ZReportCount>.CreateFail(Constants.SomethingWentWrong);
        }

        private async Task<ZReportParam> GenerateZReportParam(VCRDevice vCRDevice, int? workerId, int number = 0)
        {
            // When workerId is null or matches no worker, the query returns null and the name
            // passed on is null. AsNoTracking keeps this read-only lookup out of the change
            // tracker, so the later SaveChangesAsync in TryOpenZReport does not consider it.
            string workerName = await _dbContext.Workers.AsNoTracking()
                    .Where(t => t.Id == workerId)
                    .Select(t => t.Name)
                    .FirstOrDefaultAsync();

            // Base64Auth is not passed, so it stays null in every parameter built here.
            return new ZReportParam(vCRDevice.Url, vCRDevice.MerchantId, workerName, number);
        }
    }
}
