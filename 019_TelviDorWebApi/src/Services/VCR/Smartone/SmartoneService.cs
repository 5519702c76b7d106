/*
 * Forwards cash-register operations to a SmartOne device API and converts its replies into the
 * shared response types. Every request method first calls SetMerchantId, which stores the merchant
 * on the shared API client, so that call must come before the request it applies to. Sales and
 * refunds are mapped from the request model by extension methods, logged as JSON with the reply,
 * and turned into success or error responses. Shift queries, shift open and close, the status
 * check and withdrawal build small request objects that carry the worker name. In most methods a
 * null reply is replaced by a default-constructed response before its IsSuccess flag is read.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Smartone;
using TelviDor.VCR.Params;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.VCR.Smartone
{
    public class SmartoneService : ISmartoneService
    {
        public VCRType VCRType => VCRType.SmartOneOne;

        private readonly ISmartoneApiService _smartoneApiService;
        private readonly ILogger<SmartoneService> _logger;

        public SmartoneService(ISmartoneApiService smartoneApiService, ILogger<SmartoneService> logger)
        {
            _smartoneApiService = smartoneApiService;
            this._logger = logger;
        }

        public void SetBaseUri(string baseUri)
        {
            _smartoneApiService.SetBaseUri(baseUri);
        }

        /// <summary>
        /// Sets state on the API client rather than on a request, so the merchant stays in effect
        /// for later calls on that client until it is set again.
        /// </summary>
        private void SetMerchantId(string merchantId)
        {
            _smartoneApiService.SetMerchantId(merchantId);
        }

        public async Task<VCRResponse> MakeReceiptSaleRequest(VCRModel vcrModel)
        {
            // SetMerchantId and the mapping both run outside the try block, so their exceptions
            // reach the caller instead of becoming an error response.
            SetMerchantId(vcrModel.MerchantId);
            var request = vcrModel.ToSmartoneSaleRequest();

            try
            {
                var result = await _smartoneApiService.Sale(request);

                var resultJson = JsonConvert.SerializeObject(result);
                var requestJson = JsonConvert.SerializeObject(request);
                // The reply is serialized before the null check, so a null reply is logged as the
                // JSON text "null".
                _logger.LogInformation("Response from SmartOne {Result}\n{Request}", resultJson, requestJson);

                if (result == null)
                {
                    result = new();
                }

                // The success mapper also receives the raw reply JSON built above, so the JSON it
                // gets is exactly what was logged.
                return result.IsSuccess ? result.MapToSuccessResponse(resultJson) : result.MapToErrorResponse();
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError("Error while refund smartone order {Message}", ex.Message);
                // The exception message is kept in the offline response. The EPOS service returns
                // only an error code in this case.
                return VCRResponse.Offline(ex.Message);
            }
            catch (Exception ex)
            {
                HelperMethod.LogJsonError(_logger, "Error while making SmartOne refund request", request, ex.ToString());
                return VCRResponse.ExternalError();
            }
        }
        /// <summary>
        /// Same shape as the sale, using ToSmartoneRefundRequest and Refund. There is no null
        /// substitution here, so a null reply throws when IsSuccess is read and the general catch
        /// turns it into ExternalError.
        /// </summary>
        public async Task<VCRResponse> MakeReceiptRefundRequest(VCRModel vcrModel)
        {
            SetMerchantId(vcrModel.MerchantId);
            var request = vcrModel.ToSmartoneRefundRequest();

            try
            {
                var result = await _smartoneApiService.Refund(request);

                var resultJson = JsonConvert.SerializeObject(result);
                var requestJson = JsonConvert.SerializeObject(request);
                _logger.LogInformation("Response from SmartOne {0}\n{1}", resultJson, requestJson);

                return result.IsSuccess ? result.MapToSuccessResponse(resultJson) : result.MapToErrorResponse();
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError("Error while refund smartone order {Message}", ex.Message);
                return VCRResponse.Offline(ex.Message);
            }
            catch (Exception ex)
            {
                HelperMethod.LogJsonError(_logger, "Error while making SmartOne refund request", request, ex.ToString());
                return VCRResponse.ExternalError();
            }
        }

        /// <summary>
        /// Uses the device's shift check to answer a Z-report query. It returns whether the shift
        /// is open and uses the shift id as Count.
        /// </summary>
        public async Task<Result<IZReportInfo>> GetZReport(ZReportInfoParam zReportInfoParam)
        {
            try
            {
                SetMerchantId(zReportInfoParam.MerchantId);

                var request = new SmartoneCheckShiftRequest
                {
                    EmployeeName = zReportInfoParam.WorkerName
                };

                var result = await _smartoneApiService.CheckShift(request);
                // give success if shift is closed
                if (result == null || result.Code == 6)
                {
                    // The replacement carries Status "success", Code 0 and IsShiftOpen "false". A
                    // missing reply is therefore treated like the closed-shift code.
                    result = new()
                    {
                        Status = "success",
                        Code = 0,
                        IsShiftOpen = "false"
                    };
                }

                // Code 6 is accepted here as well as IsSuccess, so a closed shift always reaches
                // the success branch.
                if (result.IsSuccess || result.Code == 6)
                {
                    return Result<IZReportInfo>.CreateSuccess(new ShiftDataResponse()
                    {
                        IsOpen = result.IsOpen,
                        Count = result.ShiftId
                    });
                }

                return Result<IZReportInfo>.CreateFail(result.Code, result.Message);
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError(ex, "Error while get shift data");
                // HTTP failures here map to VCRError with the exception message, not to
                // VCRIsOffline as in OpenZReport.
                return Result<IZReportInfo>.CreateFail(Shared.Constants.VCRError, ex?.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while get shift data");
                return Result<IZReportInfo>.CreateFail(Shared.Constants.ExternalServerError);
            }
        }

        /// <summary>
        /// Opens a shift for the worker. On success it returns the device's shift id.
        /// </summary>
        public async Task<VCRResponseMin> OpenZReport(OpenShiftParam openShiftParam)
        {
            try
            {
                SetMerchantId(openShiftParam.MerchantId);

                var request = new SmartoneOpenShiftRequest { EmployeeName = openShiftParam.WorkerName };
                var result = await _smartoneApiService.OpenShift(request);

                if (result == null)
                {
                    result = new();
                }

                if (result.IsSuccess)
                {
                    return new VCRResponseMin
                    {
                        Success = true,
                        ShiftId = result.ShiftID
                    };
                }

                // When the device sends no message, the code becomes the text. For example, Code 3
                // gives "Error code: 3".
                return new VCRResponseMin
                {
                    ErrorCode = Shared.Constants.VCRError,
                    Error = result.Message ?? $"Error code: {result.Code}"
                };
            }
            catch (HttpRequestException)
            {
                return new VCRResponseMin
                {
                    ErrorCode = Shared.Constants.VCRIsOffline
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while making SmartOne open shift request");
                return new VCRResponseMin
                {
                    ErrorCode = Shared.Constants.ExternalServerError
                };
            }
        }

        /// <summary>
        /// Reuses the shift check, so Count is the current shift id reported by the device rather
        /// than a separate count query.
        /// </summary>
        public async Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam)
        {
            try
            {
                SetMerchantId(zReportParam.MerchantId);

                var request = new SmartoneCheckShiftRequest
                {
                    EmployeeName = zReportParam.WorkerName
                };

                var result = await _smartoneApiService.CheckShift(request);

                if (result == null)
                {
                    result = new CheckShiftResponse();
                }

                if (result.IsSuccess)
                {
                    return Result<ZReportCount>.CreateSuccess(new ZReportCount()
                    {
                        Count = result.ShiftId
                    });
                }

                return Result<ZReportCount>.CreateFail(result.Code, result.Message);
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError(ex, "Error while close shift");
                return Result<ZReportCount>.CreateFail(Shared.Constants.VCRError, ex?.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while close shift");
                return Result<ZReportCount>.CreateFail(Shared.Constants.ExternalServerError);
            }
        }

        /// <summary>
        /// Sends the worker name and openOrdersOperation "renew" exactly as given. A success
        /// returns an empty CloseZReportResponse.
        /// </summary>
        public async Task<Result<CloseZReportResponse>> CloseZReport(CloseShiftParam closeShiftParam)
        {
            try
            {
                SetMerchantId(closeShiftParam.MerchantId);

                var request = new SmartoneCloseShiftRequest
                {
                    EmployeeName = closeShiftParam.WorkerName,
                    openOrdersOperation = "renew"
                };
                var result = await _smartoneApiService.CloseShift(request);

                if (result == null)
                {
                    result = new ();
                }

                if (result.IsSuccess)
                {
                    return Result<CloseZReportResponse>.CreateSuccess(new());
                }

                return Result<CloseZReportResponse>.CreateFail(result.Code, result.Message);
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError(ex, "Error while close shift");
                return Result<CloseZReportResponse>.CreateFail(Shared.Constants.VCRError, ex?.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while close shift");
                return Result<CloseZReportResponse>.CreateFail(Shared.Constants.ExternalServerError);
            }
        }

        public async Task<bool> CheckStatus(ZReportParam zReportParam)
        {
            try
            {
                SetMerchantId(zReportParam.MerchantId);

                var request = new SmartoneCheckShiftRequest 
                {
                    EmployeeName = zReportParam.WorkerName
                };

                var result = await _smartoneApiService.CheckShift(request);

                // The result is true only when a reply arrived and reported success. Every
                // exception, HTTP or otherwise, is logged and returned as false.
                return result == null ? false : result.IsSuccess;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while checking SmartOne status");
                return false;
            }
        }

        /// <summary>
        /// The merchant comes from the argument, not from the request. The reply object itself
        /// becomes the success value.
        /// </summary>
        public async Task<Result<WithdrawResponse>> MakeWidthdraw(WithdrawRequest withdrawRequest, string merchantId)
        {
            try
            {
                SetMerchantId(merchantId);

                var result = await _smartoneApiService.MakeWithdraw(withdrawRequest);

                if (result == null)
                {
                    result = new();
                }

                if (result.IsSuccess)
                {
                    return Result<WithdrawResponse>.CreateSuccess(result);
                }

                return Result<WithdrawResponse>.CreateFail(result.Code, result.Message);
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError(ex, "Error while make withdraw");
                return Result<WithdrawResponse>.CreateFail(Shared.Constants.VCRError, ex?.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while make withdraw");
                return Result<WithdrawResponse>.CreateFail(Shared.Constants.ExternalServerError);
            }
        }
    }
}
