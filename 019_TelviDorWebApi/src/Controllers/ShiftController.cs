/*
 * Exposes HTTP endpoints for the two kinds of shift: the per-worker shift tied to a terminal, and
 * the single day shift stored in the Shifts table. Opening and closing go through the shift
 * services, and the fiscal device's Z report is then opened or closed on the device found from the
 * caller's IP and terminal token. That device step runs only when the VCR is configured and the
 * application setting for automatic Z reports is on. Device failures are returned as error codes
 * inside a successful response rather than failing the shift change. Other endpoints build shift
 * summaries, query and link Z reports to worker shifts, and start or count the payment transaction
 * migration.
 */
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities.Common;
using Microsoft.AspNetCore.Http.Features;

namespace TelviDor.WebApi.Controllers
{
    public class ShiftController : BaseController
    {
        /// <summary>
        /// Runs the historical payment transaction migration, and supplies the start date that the
        /// pending-migration count filters on.
        /// </summary>
        private readonly IPaymentTransactionMigrationService _paymentTransactionMigrationService;
        /// <summary>
        /// Used directly for lookups and edits alongside the services, so changes made here are
        /// saved only by the explicit SaveChangesAsync calls in this controller.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;
        private readonly ILogger<ShiftController> _logger;
        private readonly IShiftService _shiftService;
        private readonly IShiftQueryService _shiftQueryService;
        /// <summary>
        /// Talks to the fiscal device: opens, closes and reads Z reports and counts them.
        /// </summary>
        private readonly IVCRZReportManager _vCRZReportManager;
        /// <summary>
        /// Triggered after a worker shift closes; its Execute call is not awaited here.
        /// </summary>
        private readonly IFireAndForgetSynchronizationSender _fireAndForgetSynchronizationSender;
        /// <summary>
        /// Used to broadcast "WorkerShiftChanged" to every connected client after a worker shift
        /// opens.
        /// </summary>
        private readonly IHubContext<CommonHub> _hubContext;

        public ShiftController(IPaymentTransactionMigrationService paymentTransactionMigrationService,
            TelviDorDbContext dbContext,
            ILogger<ShiftController> logger,
            IShiftService shiftService,
            IShiftQueryService shiftQueryService,
            IVCRZReportManager vCRZReportManager,
            IFireAndForgetSynchronizationSender fireAndForgetSynchronizationSender,
            IHubContext<CommonHub> hubContext)
        {
            _paymentTransactionMigrationService = paymentTransactionMigrationService;
            _dbContext = dbContext;
            _logger = logger;
            _shiftService = shiftService;
            _shiftQueryService = shiftQueryService;
            _vCRZReportManager = vCRZReportManager;
            _fireAndForgetSynchronizationSender = fireAndForgetSynchronizationSender;
            _hubContext = hubContext;
        }


        /// <summary>
        /// Extended variant of the appropriate-shift lookup. When checkVCR is false, only the shift
        /// is filled and all the device fields keep their defaults.
        /// </summary>
        [HttpGet("appropriate2")]
        public async Task<IActionResult> GetAppropriateWorkerShift2([FromHeader(Name = "worker-id")] int workerId, [FromQuery] bool checkVCR)
        {
            Result<ActiveShiftDto> result = await _shiftQueryService.GetAppropriateShift(workerId);
            var shiftDto = new ActiveShiftExDto
            {
                Shift = result.Value
            };

            // Device status is gathered even when the shift lookup failed, so a BadRequest still
            // carries the VCR state for the client.
            if (checkVCR)
            {
                var vcrSetting = await _dbContext.VCRSettings.FirstOrDefaultAsync();
                var zReportResult = await GetZReportInfo();

                // Open means the device reports the report as open and not yet closed. If the Z
                // report read failed and Value is null, both flags come out false, while
                // VCRErrorCode carries the reason.
                shiftDto.IsZReportOpen = zReportResult.Value != null && (zReportResult.Value.IsOpen && !zReportResult.Value.IsClosed);
                shiftDto.IsZReportClosed = zReportResult.Value != null && zReportResult.Value.IsClosed;
                shiftDto.IsVCRConfigured = await _dbContext.IsVCRConfigured();
                shiftDto.VCRErrorCode = zReportResult.ErrorCode;

                // VCRType is reported only for an active setting; a missing first setting row or
                // an inactive one gives null.
                shiftDto.VCRType = (vcrSetting == null || !vcrSetting.IsActive) ? null : vcrSetting.VCR;
            }

            // Failure still returns the partly filled DTO, together with the shift lookup's error
            // code and message.
            return result.IsSuccess
                ? Ok(Result<ActiveShiftExDto>.CreateSuccess(shiftDto))
                : (IActionResult)BadRequest(Result<ActiveShiftExDto>.CreateFail(shiftDto, result.ErrorCode, result.Message));
        }
        /// <summary>
        /// Plain variant: the service Result is returned as is, with no device information.
        /// </summary>
        [HttpGet("appropriate")]
        public async Task<IActionResult> GetAppropriateWorkerShift([FromHeader(Name = "worker-id")] int workerId)
        {
            Result<ActiveShiftDto> result = await _shiftQueryService.GetAppropriateShift(workerId);
            return result.IsSuccess ? Ok(result) : BadRequest(result);
        }

        [HttpGet("all-active")]
        public Task<System.Collections.Generic.List<ActiveShiftDto>> GetAllActiveShifts()
        {
            return _shiftQueryService.GetAllActiveWorkerShifts();
        }

        /// <summary>
        /// The worker id is taken from the request rather than a route value.
        /// </summary>
        [HttpGet("current/worker")]
        public async Task<IActionResult> GetCurrentWorkerShift()
        {
            int workerId = Request.GetWorkerId();

            // A Closed value of DateTime.MinValue marks an open shift. If several open rows exist
            // for the worker, ordering by Id descending picks the newest.
            WorkerShift shift = await _dbContext.WorkerShifts
                .OrderByDescending(x => x.Id)
                .FirstOrDefaultAsync(x => x.Closed == DateTime.MinValue && x.WorkerId == workerId);

            return shift is null ? (IActionResult)NotFound() : Ok(shift);
        }

        /// <summary>
        /// The shift is opened first and the device work follows; a failed Z report open does not
        /// undo the shift, and only its error code ends up in the DTO.
        /// </summary>
        [HttpPost("open")]
        public async Task<IActionResult> OpenWorkerShift(WorkerShiftRequest workerShiftRequest)
        {
            int workerId = Request.GetWorkerId();
            string terminalToken = Request.GetTerminalToken();

            Result<ActiveShiftDto> result =
                await _shiftService.OpenWorkerShift(workerId, terminalToken, workerShiftRequest.AmountInCash);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            // The && short-circuits: the automatic Z report setting is read only when the VCR is
            // configured. IsVCRConfigured therefore means "configured and auto open/close
            // enabled", and it gates the device step below.
            var isVCRConfigured = await _dbContext.IsVCRConfigured() && await AutoOpenOrCloseZReport();
            var shiftDto = new ActiveShiftExDto
            {
                Shift = result.Value,
                IsVCRConfigured = isVCRConfigured,
            };

            if (shiftDto.IsVCRConfigured)
            {
                Result<VCRDevice> vcrDeviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);
                if (vcrDeviceResult.IsSuccess)
                {
                    // The new worker shift's id is passed so the opened Z report can be tied to
                    // that shift.
                    var zReportResult = await _vCRZReportManager.TryOpenZReport(vcrDeviceResult.Value, result.Value.Id, workerId);
                    shiftDto.VCRErrorCode = zReportResult.ErrorCode;
                }
                else
                    shiftDto.VCRErrorCode = vcrDeviceResult.ErrorCode;
            }
            
            // Broadcast only on success, after the device attempt, so listeners can refresh the
            // shift state.
            await _hubContext.Clients.All.SendAsync("WorkerShiftChanged");
            return Ok(Result<ActiveShiftExDto>.CreateSuccess(shiftDto));
        }

        /// <summary>
        /// Moves an open worker shift to another terminal and carries the cash balance over with
        /// it.
        /// </summary>
        [HttpPut("worker/{id}/terminal")]
        public async Task<IActionResult> UpdateWorkerShiftTerminalId(int id, UpdateWorkerShiftTerminalDto updateWorkerShiftTerminalDto)
        {
            WorkerShift shift = await _dbContext.WorkerShifts.FirstOrDefaultAsync(t => t.Id == id);
            if (shift is null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            if (shift.IsClosed)
            {
                return BadRequest(Result.CreateFail(Constants.ShiftClosed));
            }

            TelviDor.Domain.Entities.Terminal terminal = await _dbContext.Terminals.FirstOrDefaultAsync(t=> t.Id == updateWorkerShiftTerminalDto.TerminalId);

            if (terminal is null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }

            // The previous terminal is read before TerminalId is overwritten; a missing one (null)
            // means no balance is moved.
            TelviDor.Domain.Entities.Terminal prevTerminal = await _dbContext.Terminals.FirstOrDefaultAsync(t=> t.Id == shift.TerminalId);

            shift.TerminalId = updateWorkerShiftTerminalDto.TerminalId;

            // Balance moves only between two different terminals. Example: previous 300, new 50
            // gives new 350 and previous 0. Reassigning to the same terminal leaves both balances
            // untouched.
            if (prevTerminal is not null && prevTerminal.Id != terminal.Id)
            {
                terminal.Balance = prevTerminal.Balance + terminal.Balance;
                prevTerminal.Balance = 0;
            }
            
            // The terminal change and both balance updates are written in one SaveChangesAsync.
            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

        /// <summary>
        /// Older open endpoint: it tries to open a Z report whenever a device matches the request,
        /// without checking VCR configuration or the auto setting. It ignores that attempt's
        /// outcome and returns the bare shift Result.
        /// </summary>
        [HttpPost("worker")]
        public async Task<IActionResult> OpenWorkerShiftOld(WorkerShiftRequest workerShiftRequest)
        {
            int workerId = Request.GetWorkerId();
            string terminalToken = Request.GetTerminalToken();

            Result<ActiveShiftDto> result =
                await _shiftService.OpenWorkerShift(workerId, terminalToken, workerShiftRequest.AmountInCash);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            Result<VCRDevice> vcrDeviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);
            if (vcrDeviceResult.IsSuccess)
            {
                await _vCRZReportManager.TryOpenZReport(vcrDeviceResult.Value, result.Value.Id, workerId);
            }
            await _hubContext.Clients.All.SendAsync("WorkerShiftChanged");
            return Ok(result);
        }

        /// <summary>
        /// Dry-run check of whether the current worker's shift on this terminal may be completed;
        /// nothing is changed here.
        /// </summary>
        [HttpGet("current/validate")]
        public async Task<IActionResult> CanCompleteCurrentWorkerShift()
        {
            string terminalToken = Request.GetTerminalToken();
            Result<WorkerShift> result = await _shiftService.ValidateCompletingWorkerShift(GetWorkerIdFromRequestHeader(), terminalToken);

            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        /// <summary>
        /// The shift is completed first. Once that succeeds, a failed Z report close only shows up
        /// as VCRErrorCode, and the response is still a success.
        /// </summary>
        [HttpPut("close/worker")]
        public async Task<IActionResult> CloseWorkerShift(WorkerShiftRequest workerShiftRequest)
        {
            string terminalToken = Request.GetTerminalToken();
            var workerId = Request.GetWorkerId();

            Result<WorkerShift> result =
                await _shiftService.CompleteWorkerShift(workerId, terminalToken, workerShiftRequest.AmountInCash, workerShiftRequest.Comment);

            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            // Same gate as opening: the device is touched only when the VCR is configured and the
            // automatic Z report setting is on.
            var isVCRConfigured = await _dbContext.IsVCRConfigured() && await AutoOpenOrCloseZReport();

            var closeShiftDto = new CloseShiftDto
            {
                ShiftId = result.Value.Id,
                IsVCRConfigured = isVCRConfigured
            };

            if (closeShiftDto.IsVCRConfigured)
            {
                Result<VCRDevice> vcrDeviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);
                if (vcrDeviceResult.IsSuccess)
                {
                    var zReportResult = await _vCRZReportManager.TryCloseZReport(vcrDeviceResult.Value, workerId);
                    closeShiftDto.VCRErrorCode = zReportResult.ErrorCode;
                    // ZReportAlsoClosed is true only when the device close succeeded. It stays
                    // false when the gate is off or no device matched.
                    closeShiftDto.ZReportAlsoClosed = zReportResult.IsSuccess; 
                }
                else
                    closeShiftDto.VCRErrorCode = vcrDeviceResult.ErrorCode;
            }

            // Synchronization is started only after a successful close, whatever happened on the
            // device.
            _fireAndForgetSynchronizationSender.Execute();
            return Ok(Result<CloseShiftDto>.CreateSuccess(closeShiftDto));
        }

        /// <summary>
        /// Opens the day shift (a Shifts row); only one is open at a time.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CreateGlobalShift(CreateShiftModel createShiftModel)
        {
            // The check and the insert run as separate steps in the same request.
            if (await _dbContext.GetActiveShift() is not null)
            {
                return BadRequest(Result<Shift>.CreateFail(Constants.CannotCreateNewShiftPreviousOneIsOpened));
            }

            // Created and the creating worker come from the client model rather than the server
            // clock. NeedSync marks the row for synchronization.
            var shift = new Shift { Created = createShiftModel.Created, CreatedShiftWorkerId = createShiftModel.WorkerCreatedId, NeedSync = true };
            _dbContext.Shifts.Add(shift);
            await _dbContext.SaveChangesAsync();
            return Ok(Result<Shift>.CreateSuccess(shift));
        }

        /// <summary>
        /// The open day shift, or no content when none is open.
        /// </summary>
        [HttpGet("current")]
        public Task<Shift> GetCurrentGlobalShift()
        {
            // Returns the entity directly; a null result leads to the no-content response.
            return _dbContext.GetActiveShift();
        }

        [HttpPut("close")]
        public async Task<IActionResult> CloseGlobalShift()
        {
            var shift = await _dbContext.GetActiveShift();
            if (shift is null)
            {
                return BadRequest(Result<Shift>.CreateFail(Constants.ActiveShiftDoesntExist));
            }

            // Closing stamps the server's local time and the worker from the request header. It
            // sets NeedSync again so the change is synchronized.
            shift.Closed = DateTime.Now;
            shift.ClosedShiftWorkerId = GetWorkerIdFromRequestHeader();
            shift.NeedSync = true;
            await _dbContext.SaveChangesAsync();
            return Ok(Result<Shift>.CreateSuccess(shift));
        }

        /// <summary>
        /// The day shift's orders (by ShiftId, canceled left out) with their payments and paid debts
        /// per method, their debts, returns and canceled total, and its payment transactions'
        /// incomes and outcomes.
        /// </summary>
        [HttpGet("overall/{id}")]
        public async Task<IActionResult> GenerateOverallGlobalShfit(int id)
        {
            // The name lookups go through the creating and closing worker navigations inside the
            // projection. An unknown id yields null and a 404.
            var response = await _dbContext.Shifts.Where(t => t.Id == id).Select(t => new ShiftOverallResponse
            {
                Id = t.Id, Created = t.Created, CreatedBy = t.CreatedShiftWorker.Name, Closed = t.Closed, ClosedBy = t.ClosedShiftWorker.Name
            }).FirstOrDefaultAsync();
            if (response is null)
            {
                return NotFound();
            }

            // This query stays an IQueryable and runs twice, once for the count and once for the
            // delivery price sum.
            var orders = _dbContext.Orders.Where(t => t.ShiftId == id && !t.IsCanceled);
            response.TotalOrdersCount = await orders.CountAsync();
            response.DeliveryPrice = await orders.SumAsync(t => t.DeliverPrice);
            var payments = await _dbContext.OrderPayments.Where(t => t.Order.ShiftId == id && !t.Order.IsCanceled)
                .Select(t => new PaymentAmountAndType(t.PaymentMethod.Type, t.PaymentMethod.Title, t.PaymentMethodId, t.PaymentAmount)).ToListAsync();
            // Debts of the day's orders, the ones paid (with their method, as the day shift report and
            // the X report count them), returns and canceled orders; revenue is takings less returns,
            // as in the X report.
            var payedDebts = await _dbContext.PayedOrderDebts.Where(t => t.OrderDebt.Order.ShiftId == id)
                .Select(t => new PaymentAmountAndType(t.PaymentMethod.Type, t.PaymentMethod.Title, t.PaymentMethodId, t.Amount)).ToListAsync();
            // Order payments and paid debts are merged, then grouped by method id, title and type.
            // Example: 100 cash from orders plus 20 cash from a paid debt becomes one cash entry
            // of 120.
            response.PaymentsAmount = payments.Concat(payedDebts).GroupBy(t => new { t.PaymentMethodId, t.PaymentMethodTitle, t.PaymentType })
                .Select(t => new PaymentAmountAndType(t.Key.PaymentType, t.Key.PaymentMethodTitle, t.Key.PaymentMethodId, t.Sum(f => f.Amount))).ToList();
            // Debt totals every debt on the day's orders, whether paid or not; PayedDebt below
            // totals only the paid part.
            response.Debt = await _dbContext.OrderDebts.Where(t => t.Order.ShiftId == id).SumAsync(t => t.Amount);
            response.PayedDebt = payedDebts.Sum(t => t.Amount);
            response.TotalCancel = await _dbContext.Orders.Where(t => t.ShiftId == id && t.IsCanceled).SumAsync(t => t.Total);
            // Only returns with Accepted status count toward the returned prepayment.
            response.TotalReturnedPrePayment = await _dbContext.OrderReturnPayments
                .Where(t => t.OrderReturn.Order.ShiftId == id && t.OrderReturn.Status == OrderReturnStatus.Accepted).SumAsync(t => t.Amount);
            // Example: grouped amounts of 120 cash and 80 card, with 30 returned, give a revenue
            // of 170.
            response.TotalRevenue = response.PaymentsAmount.Sum(t => t.Amount) - response.TotalReturnedPrePayment;
            // Income and outcome come from the payment transactions recorded against this day
            // shift, summed by transaction type.
            var transactions = _dbContext.PaymentTransactions.Where(t => t.ShiftId == id);
            response.TotalIncome = await transactions.Where(t => t.PaymentTransactionType == PaymentTransactionType.Income).SumAsync(t => t.Amount);
            response.TotalOutcome = await transactions.Where(t => t.PaymentTransactionType == PaymentTransactionType.Outcome).SumAsync(t => t.Amount);
            return Ok(response);
        }

        /// <summary>
        /// Summary for one worker shift. The false flag asks the query service for the non-detailed
        /// form, and the caller's worker id is passed along.
        /// </summary>
        [HttpGet("overall/worker/{id}")]
        public async Task<IActionResult> GenerateOverallWorkerShfit(int id)
        {
            var result = await _shiftQueryService.GetDetailedWorkerShiftData(id, false,  GetWorkerIdFromRequestHeader());
            return !result.IsSuccess ? (IActionResult)BadRequest(result) : Ok(result);
        }

        /// <summary>
        /// Same as the summary above but with the detailed flag set to true.
        /// </summary>
        [HttpGet("overall/worker/{id}/detailed")]
        public async Task<IActionResult> GenerateWorkerShiftOverallResponseDetailed(int id)
        {
            Result<ShiftOverallResponse> result = await _shiftQueryService.GetDetailedWorkerShiftData(id, true, GetWorkerIdFromRequestHeader());

            return !result.IsSuccess ? (IActionResult)BadRequest(result) : Ok(result);
        }
        /// <summary>
        /// Closes the device's current Z report by hand and returns the closed report's totals.
        /// </summary>
        [HttpPut("close/ZReport")]
        public async Task<IActionResult> CloseCurrentZReport()
        {
            int workerId = GetWorkerIdFromRequestHeader();
            Result<VCRDevice> deviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);
            if (!deviceResult.IsSuccess)
            {
                return BadRequest(Result.CreateFail(Constants.TerminalWasNotConfiguredForTheFiscalModule));
            }

            _logger.LogInformation($"Try closing z report {workerId} from {deviceResult.Value.IpAddress}-{deviceResult.Value.Token}");
            // Number 0 is the same value the private GetZReportInfo helper passes when it wants
            // the device's current report. Its Number is kept so the closed report can be read
            // back below.
            Result<IZReportInfo> currentZReportInfo = await _vCRZReportManager.GetZReportInfo(deviceResult.Value, 0, workerId);
            if (!currentZReportInfo.IsSuccess)
            {
                return BadRequest(currentZReportInfo);
            }

            // This close runs whatever the automatic Z report setting says.
            Result zReportResult = await _vCRZReportManager.TryCloseZReport(deviceResult.Value, workerId);
            if (!zReportResult.IsSuccess)
            {
                return BadRequest(zReportResult);
            }

            // Reading by the number captured before the close makes the returned totals belong to
            // the report just closed, not to whatever report the device holds afterwards.
            var closedZReportResult = await _vCRZReportManager.GetZReportInfo(deviceResult.Value, currentZReportInfo.Value.Number, workerId);
            if (!closedZReportResult.IsSuccess)
            {
                return BadRequest(closedZReportResult);
            }

            // Amount totals are divided by 100 before they are returned, while counts and sequence
            // numbers are copied unchanged. For example, a device total of 2500 comes back as 25.
            var zReportInfoDto = new ZReportInfoDto
            {
                AppletVersion = closedZReportResult.Value.AppletVersion,
                CloseTime = closedZReportResult.Value.CloseTime,
                Count = closedZReportResult.Value.Count,
                FirstReceiptSeq = closedZReportResult.Value.FirstReceiptSeq,
                LastReceiptSeq = closedZReportResult.Value.LastReceiptSeq,
                Number = closedZReportResult.Value.Number,
                OpenTime = closedZReportResult.Value.OpenTime,
                TerminalID = closedZReportResult.Value.TerminalID,
                TotalRefundCard = closedZReportResult.Value.TotalRefundCard / 100,
                TotalRefundCash = closedZReportResult.Value.TotalRefundCash / 100,
                TotalRefundCount = closedZReportResult.Value.TotalRefundCount,
                TotalRefundVAT = closedZReportResult.Value.TotalRefundVAT / 100,
                TotalSaleCard = closedZReportResult.Value.TotalSaleCard / 100,
                TotalSaleCash = closedZReportResult.Value.TotalSaleCash / 100,
                TotalSaleCount = closedZReportResult.Value.TotalSaleCount,
                TotalSaleVAT = closedZReportResult.Value.TotalSaleVAT / 100,
            };
            return Ok(Result<ZReportInfoDto>.CreateSuccess(zReportInfoDto));
        }
        /// <summary>
        /// Opens a Z report by hand for the caller's appropriate shift, whatever the automatic
        /// setting says.
        /// </summary>
        [HttpPut("open/ZReport")]
        public async Task<IActionResult> OpenZReport()
        {
            int workerId = GetWorkerIdFromRequestHeader();
            Result<VCRDevice> deviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);
            if (!deviceResult.IsSuccess)
            {
                return BadRequest(deviceResult);
            }
            // A failed shift lookup is reported as ActiveShiftDoesntExist and replaces the
            // service's own error.
            Result<ActiveShiftDto> shiftResult = await _shiftQueryService.GetAppropriateShift(workerId);
            if (!shiftResult.IsSuccess)
            {
                return BadRequest(Result.CreateFail(Constants.ActiveShiftDoesntExist));
            }
            _logger.LogInformation($"Try open z report {workerId} from {deviceResult.Value.IpAddress}-{deviceResult.Value.Token}");
            Result result = await _vCRZReportManager.TryOpenZReport(deviceResult.Value, shiftResult.Value.Id, workerId);
            return !result.IsSuccess ? (IActionResult)BadRequest(result) : Ok(result);
        }
        /// <summary>
        /// shiftId is a worker shift id. The report read is the one whose number was stored on that
        /// shift, not the device's current one.
        /// </summary>
        [HttpGet("{shiftId}/ZReport/current")]
        public async Task<IActionResult> GetCurrentZReportInfo(int shiftId)
        {
            var workerId = GetWorkerIdFromRequestHeader();
            Result<VCRDevice> deviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);
            if (!deviceResult.IsSuccess)
            {
                return BadRequest(deviceResult);
            }
            // Any VCR setting row of type Sunmi blocks this call, whether or not that row is
            // active.
            if (await _dbContext.VCRSettings.AnyAsync(t=> t.VCR == VCRType.Sunmi))
            {
                return BadRequest(Result.CreateFail(Constants.SmartOne_XReportNotImplemented));
            }
            WorkerShift shift = await _dbContext.WorkerShifts.FirstOrDefaultAsync(t => t.Id == shiftId);
            if (shift is null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }
            // A shift gets FiskalZReportId from ConfigureShift below, and without it there is no
            // report number to query.
            if (!shift.FiskalZReportId.HasValue)
            {
                return BadRequest(Result.CreateFail(Constants.CurrentShiftDoesntContainsFiskalId));
            }
            Result<IZReportInfo> zReportResult = await _vCRZReportManager.GetZReportInfo(deviceResult.Value, shift.FiskalZReportId.Value, workerId);
        
            if (!zReportResult.IsSuccess)
            {
                return BadRequest(zReportResult);
            }
        
            // Same mapping as in CloseCurrentZReport, including the division of amounts by 100.
            var dto = new ZReportInfoDto
            {
                AppletVersion = zReportResult.Value.AppletVersion,
                CloseTime = zReportResult.Value.CloseTime,
                Count = zReportResult.Value.Count,
                FirstReceiptSeq = zReportResult.Value.FirstReceiptSeq,
                LastReceiptSeq = zReportResult.Value.LastReceiptSeq,
                Number = zReportResult.Value.Number,
                OpenTime = zReportResult.Value.OpenTime,
                TerminalID = zReportResult.Value.TerminalID,
                TotalRefundCard = zReportResult.Value.TotalRefundCard / 100,
                TotalRefundCash = zReportResult.Value.TotalRefundCash / 100,
                TotalRefundCount = zReportResult.Value.TotalRefundCount,
                TotalRefundVAT = zReportResult.Value.TotalRefundVAT / 100,
                TotalSaleCard = zReportResult.Value.TotalSaleCard / 100,
                TotalSaleCash = zReportResult.Value.TotalSaleCash / 100,
                TotalSaleCount = zReportResult.Value.TotalSaleCount,
                TotalSaleVAT = zReportResult.Value.TotalSaleVAT / 100,
            };
            return Ok(Result<ZReportInfoDto>.CreateSuccess(dto));
        }
        /// <summary>
        /// Links a worker shift to the device's Z report by storing the device's current report
        /// count as the shift's report number.
        /// </summary>
        [HttpPost("{shiftId}/ZReport/configure")]
        public async Task<IActionResult> ConfigureShift(int shiftId)
        {
            var workerId = GetWorkerIdFromRequestHeader();
            var shift = await _dbContext.WorkerShifts.FirstOrDefaultAsync(t => t.Id == shiftId);
            if (shift is null)
            {
                return BadRequest(Result.CreateFail(Constants.EntityNotFound));
            }
            // A lifted comparison on the nullable id: both null and 0 are false here, so either
            // lets configuration go ahead, while any positive id is rejected.
            if (shift.FiskalZReportId > 0)
            {
                return BadRequest(Result.CreateFail(Constants.CurrentShiftAlreadyContainsFiskalId));
            }

            var deviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);
            if (!deviceResult.IsSuccess)
            {
                return BadRequest(deviceResult);
            }
            var currentZReportResult = await _vCRZReportManager.GetZReportCount(deviceResult.Value, workerId);
            if (!currentZReportResult.IsSuccess)
            {
                return BadRequest(currentZReportResult);
            }
            // Example: a device reporting a count of 57 stores 57, which GetCurrentZReportInfo
            // then passes to the device as the report number.
            shift.FiskalZReportId = currentZReportResult.Value.Count;
            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }
        /// <summary>
        /// Reads the device's current Z report (number 0) for the caller. Each failure is rewrapped
        /// with its error code and message so callers can read ErrorCode without caring which step
        /// failed.
        /// </summary>
        private async Task<Result<IZReportInfo>> GetZReportInfo()
        {
            int workerId = GetWorkerIdFromRequestHeader();

            Result<VCRDevice> deviceResult = await _dbContext.GetVCRDeviceByIPAndToken(HttpContext);

            if (!deviceResult.IsSuccess)
                return Result<IZReportInfo>.CreateFail(deviceResult.ErrorCode, deviceResult.Message);

            Result<IZReportInfo> zReportResult =
                await _vCRZReportManager.GetZReportInfo(deviceResult.Value, 0, workerId);

            if (!zReportResult.IsSuccess)
                return Result<IZReportInfo>.CreateFail(zReportResult.ErrorCode, zReportResult.Message);

            return Result<IZReportInfo>.CreateSuccess(zReportResult.Value);
        }

        /// <summary>
        /// Reads the flag from the first ApplicationSetting row. With no row, FirstOrDefaultAsync
        /// gives false, which turns the automatic device steps off.
        /// </summary>
        private async Task<bool> AutoOpenOrCloseZReport()
        {
            return await _dbContext.ApplicationSetting
                .Select(t => t.CloseAndOpenZReportInFiskal)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Runs the migration and returns its Result with 200 whether it succeeded or not.
        /// </summary>
        [HttpPost("migrate")]
        public async Task<IActionResult> MigrateOld()
        {
            Result result = await _paymentTransactionMigrationService.MigrateHistoricalData();
            return Ok(result);
        }

        [HttpGet("migration-count")]
        public async Task<IActionResult> GetLeftMigrationCount()
        {
            // Counts closed worker shifts (Closed not the default value) that are not yet migrated
            // and were created on or after the migration date's day. Time of day is dropped on
            // both sides.
            var fromDate = _paymentTransactionMigrationService.GetMigrationDate();
            var leftToMigrate = await _dbContext.WorkerShifts
                .Where(t => t.Closed != default && !t.IsMigrated && t.Created.Date >= fromDate.Date)
                .CountAsync();

            return Ok(new ShiftMigrationDto
            {
                LeftToMigrate = leftToMigrate
            });
        }
    }
}
