/*
 * Connects the IVCRProvider contract to the register HTTP client IRegosApiService. Sale and refund
 * requests are built from a VCRModel, sent with the model's Auth, logged as JSON together with the
 * request, and turned into a VCRResponse. Failures map to three codes: Constants.VCRError when the
 * reply has IsSuccess false, VCRIsOffline for an HttpRequestException, and ExternalServerError for
 * any other exception. A refund first fetches the original receipt's info and embeds it in the
 * request. Shift and Z-report calls answer at once with a failed result and make no network call.
 */
using TelviDor.Shared;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services.FiskalService;
using TelviDor.WebApi.Extenstions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Response;
using TelviDor.VCR.Params;
using TelviDor.WebApi.Services.VCR;
using SaleRecipeResponseModel = TelviDor.VCR.Models.Response.SaleRecipeResponseModel;

namespace TelviDor.WebApi.Services
{
    public class RegosService : IRegosService, IVCRProvider
    {
        private readonly IRegosApiService _vCRApiService;
        private readonly ILogger<RegosService> _logger;

        /// <summary>
        /// This provider reports itself as VCRType.Cube.
        /// </summary>
        public VCRType VCRType => VCRType.Cube;

        public RegosService(IRegosApiService vCRApiService,
            ILogger<RegosService> logger
        )
        {
            _vCRApiService = vCRApiService;
            _logger = logger;
        }

        /// <summary>
        /// Only Base64Auth from the parameter is used. Any exception is logged at Information level
        /// and returned as false, so callers cannot tell an unreachable register from a negative
        /// status.
        /// </summary>
        public async Task<bool> CheckStatus(ZReportParam zReportParam)
        {
            try
            {
                var res = await _vCRApiService.CheckStatus(zReportParam.Base64Auth);
                
                return res;
            }
            catch(Exception ex)
            {
                _logger.LogInformation(ex.ToString());

                return false;
            }
        }

        public async Task<VCRResponse> MakeReceiptRefundRequest(VCRModel vcrModel)
        {
            // Declared outside the try so the catch blocks can log the request that was built. If
            // the failure happens before assignment, for example in GetReceiptInfo, an empty
            // ReceiptRefund is logged instead.
            ReceiptRefund receiptRefund = null;
            try
            {
                // The receipt is looked up by the model's VCRId, with an empty string as the
                // second argument. Its Result becomes the ReceiptInfo that the refund carries.
                ResponseRoot<ReceiptInfo> result = await _vCRApiService.GetReceiptInfo(vcrModel.VCRId, string.Empty, vcrModel.Auth);

                // Code is left null for a refund, while a sale sends vcrModel.Id as its Code.
                receiptRefund = new ReceiptRefund()
                {
                    Code = null,
                    Payments = vcrModel.Payments,
                    Positions = vcrModel.Positions,
                    ReceiptInfo = result.Result
                };

                _logger.LogInformation(result.ToString());

                SaleRecipeResponse res = await _vCRApiService.MakeReceiptRefundRequest(receiptRefund, vcrModel.Auth);

                // Both the reply and the request are serialized so that a single log entry shows
                // what was sent and what came back.
                string json = JsonConvert.SerializeObject(res);
                string vCRSaleRequestJson = JsonConvert.SerializeObject(receiptRefund);
                _logger.LogInformation("Response from Regos {0}\n{1}", json, vCRSaleRequestJson);

                if (res.IsSuccess)
                {
                    // Reply fields are passed by position, and the sixth argument is always an
                    // empty string.
                    return VCRResponse.CreateSuccess(new VCRSuccessResponse(
                        res.Result.TerminalId,
                        res.Result.FiscalSign,
                        res.Result.RegosVCRId,
                        res.Result.RecipeNumber,
                        res.Result.QrCodeURL,
                        "",
                        res.Result.DateTime
                    ));
                }

                // A rejected request still carries a Result whose Error and Description are joined
                // into one message. For example, Error "E1" and Description "bad" give "E1(bad)".
                return new VCRResponse
                {
                    ErrorCode = Constants.VCRError,
                    Error = res.Result.Error + "(" + res.Result.Description + ")"
                };
            }
            catch (HttpRequestException e)
            {
                // This catch must stay before the general Exception catch, because C# tries catch
                // clauses in order. Transport failures report the register as offline, not as a
                // server error.
                _logger.LogJsonError("Error while make regos request", receiptRefund ?? new ReceiptRefund(), e.ToString());

                return new VCRResponse()
                {
                    ErrorCode = Constants.VCRIsOffline
                };
            }
            catch (Exception e)
            {
                _logger.LogJsonError("Error while make regos request", receiptRefund ?? new ReceiptRefund(), e.ToString());

                return new VCRResponse()
                {
                    ErrorCode = Constants.ExternalServerError
                };
            }
        }

        public async Task<VCRResponse> MakeReceiptSaleRequest(VCRModel vcrModel)
        {
            // As in the refund path, the request is kept outside the try so the catch blocks can
            // log it, or an empty ReceiptSale if building it failed.
            ReceiptSale? recipeSaleModel = null;
            try
            {
                // Unlike a refund, a sale carries the cashier name and uses vcrModel.Id as Code.
                recipeSaleModel = new ReceiptSale()
                {
                    CashierName = vcrModel.CashierName,
                    Code = vcrModel.Id,
                    Payments = vcrModel.Payments,
                    Positions = vcrModel.Positions
                };

                SaleRecipeResponse res = await _vCRApiService.MakeReceiptSaleRequest(recipeSaleModel, vcrModel.Auth);

                string json = JsonConvert.SerializeObject(res);
                string vCRSaleRequestJson = JsonConvert.SerializeObject(recipeSaleModel);
                _logger.LogInformation("Response from Regos {0}\n{1}", json, vCRSaleRequestJson);

                if (res.IsSuccess)
                {
                    return VCRResponse.CreateSuccess(new VCRSuccessResponse(
                        res.Result.TerminalId,
                        res.Result.FiscalSign,
                        res.Result.RegosVCRId,
                        res.Result.RecipeNumber,
                        res.Result.QrCodeURL,
                        "",
                        res.Result.DateTime
                    ));
                }

                return new VCRResponse
                {
                    ErrorCode = Constants.VCRError,
                    Error = res.Result.Error + "(" + res.Result.Description + ")"
                };
            }
            catch (HttpRequestException e)
            {
                _logger.LogJsonError("Error while make regos request", recipeSaleModel ?? new ReceiptSale(), e.ToString());

                return new VCRResponse()
                {
                    ErrorCode = Constants.VCRIsOffline
                };
            }
            catch (Exception e)
            {
                _logger.LogJsonError("Error while make regos request", recipeSaleModel ?? new ReceiptSale(), e.ToString());

                return new VCRResponse()
                {
                    ErrorCode = Constants.ExternalServerError
                };
            }
        }

        // The Regos register has no shift (Z-report) calls, so these answer with a failure.
        private const string NoZReport = "The Regos register has no Z-report";

        /// <summary>
        /// These return already completed tasks, so awaiting them never waits or throws.
        /// </summary>
        public Task<Result<IZReportInfo>> GetZReport(ZReportInfoParam zReportInfoParam) => Task.FromResult(Result<IZReportInfo>.CreateFail(NoZReport));

        public Task<VCRResponseMin> OpenZReport(OpenShiftParam openShiftParam) => Task.FromResult(new VCRResponseMin { Error = NoZReport });

        public Task<Result<CloseZReportResponse>> CloseZReport(CloseShiftParam closeShiftParam) => Task.FromResult(Result<CloseZReportResponse>.CreateFail(NoZReport));

        public Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam) => Task.FromResult(Result<ZReportCount>.CreateFail(NoZReport));

        /// <summary>
        /// Forwards the address to the API client, which every later CheckStatus, receipt and
        /// refund call goes through.
        /// </summary>
        public void SetBaseUri(string baseUri)
        {
            _vCRApiService.SetBaseUri(baseUri);
        }
    }
}
