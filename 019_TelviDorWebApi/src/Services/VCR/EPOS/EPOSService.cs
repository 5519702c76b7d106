/*
 * Adapts a generic cash-register request model to an EPOS device API and turns the device's
 * replies into the shared response types. Sale and refund both build their payload through
 * BuildBaseEposSale and then go through MakeReceiptRequest, which awaits the API call, logs
 * request and reply as JSON, and maps the result to success or failure. Shift operations, Z-report
 * queries and the status check each send a request whose Method string names the device operation.
 * The API client is kept in a field, so the address passed to SetBaseUri applies to every later
 * call made through this instance. An HttpRequestException is reported as the register being
 * offline.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Extenstions;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models.EPOS;
using TelviDor.VCR.Models;
using TelviDor.VCR.Params;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Shared = TelviDor.Shared;

namespace TelviDor.WebApi.Services.VCR.EPOS
{
    public class EPOSService : IEPOSService
    {
        public VCRType VCRType => VCRType.EPOS;

        private readonly ILogger<EPOSService> _logger;
        private readonly IEPosApiService _ePosApiService;

        public EPOSService(ILogger<EPOSService> logger, IEPosApiService ePosApiService)
        {
            _logger = logger;
            _ePosApiService = ePosApiService;
        }

        /// <summary>
        /// Builds the refund payload, looks up the original receipt on the device, attaches that
        /// receipt to the payload and then sends the refund through the shared receipt path.
        /// </summary>
        public async Task<VCRResponse> MakeReceiptRefundRequest(VCRModel vCRModel)
        {
            // Mapping runs outside the try block, so an exception here reaches the caller instead
            // of becoming an error code. For example, a null Payments collection makes the LINQ
            // Where call throw.
            var ePosRefund = ToEposReufnd(vCRModel);
            try
            {
                // The receipt info is fetched by VCRId before the refund is sent. An HTTP failure
                // here also ends in the VCRIsOffline branch, and no refund request is made.
                var recipeInfo = await _ePosApiService.GetReceiptInfo(vCRModel.VCRId);
                ePosRefund.EPosRecipeInfo = recipeInfo.Message;
                recipeInfo.Message.DateTime = recipeInfo.Message.DateTime;

                // The lambda hands back the task without awaiting it, because MakeReceiptRequest
                // awaits the call itself.
                var result = await MakeReceiptRequest(() =>
                {
                    return _ePosApiService.MakeReceiptRefundRequest(ePosRefund);
                }, ePosRefund);

                return result;
            }
            catch (HttpRequestException) //If VCR offline
            {
                return new VCRResponse
                {
                    ErrorCode = Shared.Constants.VCRIsOffline
                };
            }
            catch (Exception ex)
            {
                // Any other failure lands here, including a null reply from the device, which
                // throws when MakeReceiptRequest reads result.Success. The refund payload is
                // logged next to the exception text.
                HelperMethod.LogJsonError(_logger, "Error while make epos request", ePosRefund ?? new EposSale(), ex.ToString());
                return new VCRResponse
                {
                    ErrorCode = Shared.Constants.ExternalServerError
                };
            }
        }

        /// <summary>
        /// Same flow as the refund, but without the receipt lookup. The payload is built with
        /// Method "sale".
        /// </summary>
        public async Task<VCRResponse> MakeReceiptSaleRequest(VCRModel vCRModel)
        {
            var sale = ToEposSale(vCRModel);
            try
            {
                var result = await MakeReceiptRequest(async () =>
                {
                    var result = await _ePosApiService.MakeSaleRequest(sale);
                    return result;
                }, sale);

                return result;
            }
            catch (HttpRequestException) //If VCR offline
            {
                return new VCRResponse
                {
                    ErrorCode = Shared.Constants.VCRIsOffline
                };
            }
            catch (Exception ex)
            {
                HelperMethod.LogJsonError(_logger, "Error while make epos request", sale ?? new EposSale(), ex.ToString());
                return new VCRResponse
                {
                    ErrorCode = Shared.Constants.ExternalServerError
                };
            }
        }
        /// <summary>
        /// Shared by sale and refund. T is used only to serialize the request for the log, so any
        /// payload type works. On success the device's Info block and the top-level QrPath and
        /// DateTime fill a VCRSuccessResponse. Otherwise the device Message becomes the error text
        /// under VCRError.
        /// </summary>
        private async Task<VCRResponse> MakeReceiptRequest<T>(Func<Task<EPosSaleResponse>> apiCall, T model)
        {
            var result = await apiCall();

            var resultJson = JsonConvert.SerializeObject(result);
            var requestJson = JsonConvert.SerializeObject(model);
            // The log is written before the success check, so failed device replies also appear in
            // the information log together with the request that caused them.
            _logger.LogInformation("Response from EPOS {0}\n{1}", resultJson, requestJson);

            if (result.Success)
            {
                return VCRResponse.CreateSuccess(new VCRSuccessResponse(
                    result.Info.TerminalId,
                    result.Info.FiscalSign,
                    result.Info.ReceiptSeq,
                    result.Info.ReceiptSeq,
                    result.Info.QrCodeUrl,
                    result.QrPath,
                    result.DateTime,
                    null));
            }

            return new VCRResponse
            {
                ErrorCode = Shared.Constants.VCRError,
                Error = result.Message
            };
        }

        /// <summary>
        /// Changes the address of the shared API client for all later calls on this instance.
        /// </summary>
        public void SetBaseUri(string baseUri)
        {
            _ePosApiService.SetBaseUri(baseUri);
        }

        /// <summary>
        /// The parameter is not used. Any exception is logged at Information level and returned as
        /// false, so callers see the same false for an unreachable device and for a failed check.
        /// </summary>
        public async Task<bool> CheckStatus(ZReportParam zReportParam)
        {
            try
            {
                var result = await _ePosApiService.CheckStatus(new EPosBaseRequest { Method = "checkStatus" });
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogInformation(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Only HttpRequestException is caught, so other exceptions reach the caller. On a normal
        /// reply, Success and ErrorMessage are copied and ErrorCode is left unset.
        /// </summary>
        public async Task<VCRResponseMin> OpenZReport(OpenShiftParam openShiftParam)
        {
            try
            {
                var result = await _ePosApiService.OpenZReport(new EPosBaseRequest { Method = "openZreport" });
                return new VCRResponseMin
                {
                    Error = result.ErrorMessage,
                    Success = result.Success
                };
            }
            catch (HttpRequestException)
            {
                return new VCRResponseMin
                {
                    ErrorCode = Shared.Constants.VCRIsOffline
                };
            }
        }

        private EposSale ToEposSale(VCRModel vCRModel)
        {
            return BuildBaseEposSale(vCRModel, "sale");
        }

        /// <summary>
        /// The refund starts from the same base payload as a sale with Method "refund". Only the
        /// listed fields are copied onto the EPosRefund, and the receipt info is added later by
        /// MakeReceiptRefundRequest.
        /// </summary>
        private EPosRefund ToEposReufnd(VCRModel vCRModel)
        {
            var eposSale = BuildBaseEposSale(vCRModel, "refund");
            return new EPosRefund
            {
                CompanyAddress = eposSale.CompanyAddress,
                CompanyName = eposSale.CompanyName,
                CompanyINN = eposSale.CompanyINN,
                Token = eposSale.Token,
                Method = eposSale.Method,
                StaffName = eposSale.StaffName,
                EPosParam = eposSale.EPosParam,
                PrinterSize = eposSale.PrinterSize
            };
        }


        /// <summary>
        /// Splits the payments into card and cash totals and maps each position. It also sets the
        /// fixed token and printer width shared by sale and refund payloads.
        /// </summary>
        private EposSale BuildBaseEposSale(VCRModel vCRModel, string method)
        {
            // Example: payments of Card 100, Card 50 and Cash 30 give ReceivedCard 150 and
            // ReceivedCash 30. A payment of any other type is counted in neither total.
            var receivedCard = vCRModel.Payments.Where(f => f.PaymentType == VcrPaymentType.Card).Sum(f => f.Value);
            var receivedCash = vCRModel.Payments.Where(f => f.PaymentType == VcrPaymentType.Cash).Sum(f => f.Value);
            // One Payme card payment anywhere in the list is enough to mark the whole receipt.
            bool isPayme = vCRModel.Payments.Any(t => t.CardType == VCRCardType.Payme);

            var first = new EposSale
            {
                CompanyAddress = vCRModel.CompanyAddress,
                CompanyName = vCRModel.CompanyName,
                CompanyINN = vCRModel.CompanINN,
                Token = EPosBaseRequest.DefaultToken,
                Method = method,
                StaffName = vCRModel.CashierName
            };

            first.EPosParam = new()
            {
                Items = vCRModel.Positions.Select(f => ToEposPosition(f, (long)vCRModel.VATPercent)),
                ReceivedCard = receivedCard,
                ReceivedCash = receivedCash
            };

            // ExtraInfo is filled only for Payme and stays null otherwise.
            first.ExtraInfo = isPayme ? new EposExtraInfo { CardType = VCRCardType.Payme } : null;
            first.PrinterSize = 80;
            return first;
        }

        /// <summary>
        /// The names cross over here: the position's Quantity goes to Amount and its Amount goes to
        /// Price. Units and Other are always sent as 0.
        /// </summary>
        public static EposPosition ToEposPosition(VCRPosition position, long VATPercent)
        {
            return new EposPosition
            {
                Amount = position.Quantity,
                Barcode = position.Barcode,
                ClassCode = position.Icps,
                Discount = position.Discount,
                Label = position.Label,
                Name = position.Name,
                Price = position.Amount,
                VAT = position.CalculatedVatValue,
                VatPercent = VATPercent,
                OwnerType = position.OwnerType,
                Units = 0,
                Other = 0,
                PackageCode = position.PackageCode
            };
        }

        /// <summary>
        /// Number 0 selects "getZreportInfo". Any other value, for example 5, selects
        /// "getZReportInfoByNumber" with ZReportId 5.
        /// </summary>
        public async Task<Result<IZReportInfo>> GetZReport(ZReportInfoParam zReportInfoParam)
        {
            try
            {
                var ePosZReportInfo = await _ePosApiService.GetZReportInfo(new GetZReportInfoRequest
                {
                    Method = zReportInfoParam.Number == 0 ? "getZreportInfo" : "getZReportInfoByNumber",
                    ZReportId = zReportInfoParam.Number
                });

                // A device-side failure is passed on with the device's own error message. Only an
                // HTTP failure is turned into VCRIsOffline.
                if (!ePosZReportInfo.IsSuccess)
                {
                    return Result<IZReportInfo>.CreateFail(ePosZReportInfo.ErrorMessage);
                }

                return Result<IZReportInfo>.CreateSuccess(ePosZReportInfo.EPosZReportInfo);
            }
            catch(HttpRequestException)
            {
                return Result<IZReportInfo>.CreateFail(Shared.Constants.VCRIsOffline);
            }
        }

        /// <summary>
        /// A successful close returns an empty CloseZReportResponse. A failed close carries the
        /// device's error message.
        /// </summary>
        public async Task<Result<CloseZReportResponse>> CloseZReport(CloseShiftParam closeShiftParam)
        {
            try
            {
                var res = await _ePosApiService.CloseZReport(new EPosBaseRequest { Method = "closeZreport" });
                if (res.Success)
                {
                    return Result<CloseZReportResponse>.CreateSuccess(new());
                }

                return Result<CloseZReportResponse>.CreateFail(res.ErrorMessage);
            }
            catch (HttpRequestException)
            {
                return Result<CloseZReportResponse>.CreateFail(Shared.Constants.VCRIsOffline);
            }
        }

        /// <summary>
        /// Wraps the device's Count in a ZReportCount. Failures are handled the same way as in
        /// CloseZReport.
        /// </summary>
        public async Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam)
        {
            try
            {
                var getCountResult = await _ePosApiService.GetZReportCount(new EPosBaseRequest { Method = "getZReportCount" });
                if (getCountResult.Success)
                {
                    return Result<ZReportCount>.CreateSuccess(new ZReportCount { Count = getCountResult.Count });
                }

                return Result<ZReportCount>.CreateFail(getCountResult.ErrorMessage);
            }
            catch (HttpRequestException)
            {
                return Result<ZReportCount>.CreateFail(Shared.Constants.VCRIsOffline);
            }

        }
    }
}
