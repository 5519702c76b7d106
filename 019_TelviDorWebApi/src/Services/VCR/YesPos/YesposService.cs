/*
 * Turns the shared cash-register operations into requests for a YesPos device: sales, refunds,
 * opening and closing a shift report, reading a report, counting reports and checking status. Each
 * request is built here and sent through the injected YesPos API service, and the reply is mapped
 * back into VCRResponse, VCRResponseMin or Result values. Sales and refunds share one builder that
 * totals payments by type and converts each position; a refund then copies that data into a refund
 * shape and adds the original receipt's fiscal fields. An HttpRequestException becomes the offline
 * error code instead of propagating. SetBaseUri passes the device address through to the API
 * service, which stores it.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.YesPos;
using TelviDor.VCR.Params;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Constants = TelviDor.Shared.Constants;

namespace TelviDor.WebApi.Services.VCR.YesPos
{
    public class YesposService : IYesposService, IVCRProvider
    {
        private readonly IYesPosApiService _yesPosApiService;
        private readonly ILogger<YesposService> _logger;

        public VCRType VCRType => VCRType.YesPos;

        public YesposService(IYesPosApiService yesPosApiService, ILogger<YesposService> logger)
        {
            _yesPosApiService = yesPosApiService;
            _logger = logger;
        }
        /// <summary>
        /// The Z-report parameter is not read. Status is checked by sending an
        /// "Api.GetZReportCount" request through the API service's CheckStatus.
        /// </summary>
        public Task<bool> CheckStatus(ZReportParam zReportParam)
        {
            return _yesPosApiService.CheckStatus(new YesPosRequestBase { Method = "Api.GetZReportCount" });
        }
        public async Task<VCRResponse> MakeReceiptRefundRequest(VCRModel vcrModel)
        {
            // The request is built before the try block, so an exception while building it, such
            // as a missing RefundData, reaches the caller and is not turned into
            // ExternalServerError.
            var refuld = ToYesPosRefund(vcrModel);
            try
            {
                var response = await _yesPosApiService.MakeReceiptRefundRequest(refuld);
                // The reply and the request are both serialized and logged in one entry, so each
                // device reply can be matched with the receipt that produced it.
                var responseAsString = JsonConvert.SerializeObject(response);
                var refndAsString = JsonConvert.SerializeObject(refuld);
                _logger.LogInformation("Response from Yes pos {0}\n{1}", responseAsString, refndAsString);

                if (response.IsSuccess)
                {
                    // ReceiptSeq is passed for two consecutive constructor arguments, and the last
                    // two arguments are fixed at an empty string and null.
                    return VCRResponse.CreateSuccess(new VCRSuccessResponse(
                    response.Data.TerminalID,
                    response.Data.FiscalSign,
                    response.Data.ReceiptSeq,
                    response.Data.ReceiptSeq,
                    response.Data.QRCodeURL,
                    "",
                    response.Data.DateTime,
                    null
                    ));
                }
                // A failed refund always reports the generic VCRError code with the device
                // message. A failed sale forwards the device's own code instead.
                return new VCRResponse { ErrorCode = Constants.VCRError, Error = response.Message };
            }
            catch (HttpRequestException)
            {
                return new VCRResponse { ErrorCode = Constants.VCRIsOffline };
            }
            catch (Exception e)
            {
                // Logs the request as JSON with the full exception text, then reports an external
                // server error without rethrowing.
                _logger.LogJsonError("Error while make Yes pos request", refuld ?? new(), e.ToString());
                return new VCRResponse { ErrorCode = Constants.ExternalServerError };
            }
        }
        public async Task<VCRResponse> MakeReceiptSaleRequest(VCRModel vcrModel)
        {
            var sale = ToYesPosSale(vcrModel);
            try
            {
                var response = await _yesPosApiService.MakeReceiptSaleRequest(sale);
                var responseAsString = JsonConvert.SerializeObject(response);
                var refndAsString = JsonConvert.SerializeObject(sale);
                _logger.LogInformation("Response from Yes pos {0}\n{1}", responseAsString, refndAsString);
                if (response.IsSuccess)
                {
                    return VCRResponse.CreateSuccess(new VCRSuccessResponse(
                    response.Data.TerminalID,
                    response.Data.FiscalSign,
                    response.Data.ReceiptSeq,
                    response.Data.ReceiptSeq,
                    response.Data.QRCodeURL,
                    "",
                    response.Data.DateTime,
                    null
                    ));
                }

                return new VCRResponse { ErrorCode = response.Code, Error = response.Message };
            }
            catch (HttpRequestException)
            {
                return new VCRResponse { ErrorCode = Constants.VCRIsOffline };
            }
            catch (Exception e)
            {
                _logger.LogJsonError("Error while make Yes pos request", sale ?? new(), e.ToString());
                return new VCRResponse { ErrorCode = Constants.ExternalServerError };
            }
        }
        public async Task<VCRResponseMin> OpenZReport(OpenShiftParam openShiftParam)
        {
            try
            {
                var response = await _yesPosApiService.OpenZReport(new YesPosRequestBase { Method = "Api.OpenZReport" });
                // Success is derived from Code == 0 rather than IsSuccess, so a reply with code 0
                // gives Success true and ErrorCode 0. Only transport failures are caught here; any
                // other exception propagates.
                return new VCRResponseMin { Error = response.Message, Success = response.Code == 0, ErrorCode = response.Code };
            }
            catch (HttpRequestException)
            {
                return new VCRResponseMin { ErrorCode = Constants.VCRIsOffline };
            }
        }
        public async Task<Result<CloseZReportResponse>> CloseZReport(CloseShiftParam closeShiftParam)
        {
            try
            {
                var response = await _yesPosApiService.CloseZReport(new YesPosRequestBase { Method = "Api.CloseZReport" });
                // On failure the device's code and message are passed on. On success the reply's
                // Data is returned unchanged as the close-report result.
                if (!response.IsSuccess)
                {
                    return Result<CloseZReportResponse>.CreateFail(response.Code, response.Message);
                }
                return Result<CloseZReportResponse>.CreateSuccess(response.Data);
            }
            catch (HttpRequestException)
            {
                // The offline failure carries no message, only the VCRIsOffline code.
                return Result<CloseZReportResponse>.CreateFail(Constants.VCRIsOffline, null);
            }
        }
        public async Task<Result<IZReportInfo>> GetZReport(ZReportInfoParam zReportInfoParam)
        {
            try
            {
                // Only the report number from the parameter is sent; the rest of the parameter is
                // ignored.
                var request = new YesPosGetZReportInfo
                {
                    Method = "Api.ZReportInfo",
                    Params = new YesPosGetZReportModel
                    {
                        Number = zReportInfoParam.Number
                    }
                };

                var response = await _yesPosApiService.GetZReportInfo(request);
                if (!response.IsSuccess)
                {
                    return Result<IZReportInfo>.CreateFail(response.Code, response.Message);
                }
                return Result<IZReportInfo>.CreateSuccess(response.Data);
            }
            catch (HttpRequestException)
            {
                return Result<IZReportInfo>.CreateFail(Constants.VCRIsOffline, null);
            }
        }

        /// <summary>
        /// The address is kept by the API service, so it must be set before any request that
        /// depends on it.
        /// </summary>
        public void SetBaseUri(string baseUri)
            => _yesPosApiService.SetBaseUri(baseUri);

        private static YesPosSaleRequest ToYesPosSale(VCRModel vCRModel) 
            => BuildYesposSale(vCRModel, "SaleReceipt");

        /// <summary>
        /// Reuses the sale builder with the "RefundReceipt" method, so items, payments and location
        /// match a sale exactly. vCRModel.RefundData must be non-null because its four fields are
        /// read without a check.
        /// </summary>
        private static YesPosRefundRequest ToYesPosRefund(VCRModel vCRModel)
        {
            var sale = BuildYesposSale(vCRModel, "RefundReceipt");

            return new YesPosRefundRequest
            {
                Method = sale.Method,
                Params = new YesPosRefund
                {
                    Items = sale.Params.Items,
                    ReceivedCard = sale.Params.ReceivedCard,
                    ReceivedCash = sale.Params.ReceivedCash,
                    ReceiptNumber = sale.Params.ReceiptNumber,
                    Time = sale.Params.Time,
                    YesPosRefundInfo = new YesPosRefundInfo
                    {
                        TerminalId = vCRModel.RefundData.TerminalId,
                        DateTime = vCRModel.RefundData.DateTime,
                        FiscalSign = vCRModel.RefundData.FiscalSign,
                        RecipeSeq = vCRModel.RefundData.RecipeSeq
                    },
                    ExtraInfo = sale.Params.ExtraInfo,
                    Location = sale.Params.Location
                }
            };
        }
        private static YesPosSaleRequest BuildYesposSale(VCRModel vCRModel, string methodName)
        {
            // Payments are totalled by type. For example, Cashless 3000 plus Cash 2000 plus Cash
            // 500 gives ReceivedCard 3000 and ReceivedCash 2500. A payment of any other type
            // counts toward neither total.
            var receivedCard = vCRModel.Payments.Where(f => f.PaymentType == VcrPaymentType.Cashless).Sum(f => f.Value);
            var receivedCash = vCRModel.Payments.Where(f => f.PaymentType == VcrPaymentType.Cash).Sum(f => f.Value);
            // If even one payment uses a MobileBank card, the receipt's card type becomes
            // MobileBank; otherwise it is CreditCard.
            var isLoyalty = vCRModel.Payments.Any(t => t.CardType == VCRCardType.MobileBank);

            // Items holds a deferred LINQ query, so positions are converted only when Items is
            // enumerated, for example during serialization. Time is the local clock at build time,
            // not the model's own time.
            return new YesPosSaleRequest
            {
                Method = methodName,
                Params = new YesPosSale
                {
                    Items = vCRModel.Positions.Select(t => ToYesPosItem(t, (int)vCRModel.VATPercent)),
                    ReceivedCard = receivedCard,
                    ReceivedCash = receivedCash,
                    ReceiptNumber = vCRModel.Id,
                    Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ExtraInfo = new ExtraInfo { CardType = isLoyalty ? VCRCardType.MobileBank : VCRCardType.CreditCard },
                    Location = new YesPosLocation
                    {
                        Latitude = vCRModel.Latitude,
                        Longitude = vCRModel.Longitude
                    }
                }
            };
        }

        /// <summary>
        /// The position's Quantity becomes the item Amount, and the position's Amount becomes the
        /// item Price. A null or empty barcode or label is sent as an empty string. Only a
        /// non-empty label goes through NormalizeLabel. Each item gets a new, empty commission info
        /// object.
        /// </summary>
        private static YesPosItem ToYesPosItem(VCRPosition position, int VATPercent)
        {
            return new YesPosItem
            {
                Amount = position.Quantity,
                Barcode = string.IsNullOrEmpty(position.Barcode) ? string.Empty : position.Barcode,
                ICPS = position.Icps,
                Discount = position.Discount,
                Label = string.IsNullOrEmpty(position.Label) ? string.Empty : Shared.Helper.NormalizeLabel(position.Label),
                Name = position.Name,
                Price = position.Amount,
                VAT = position.CalculatedVatValue,
                VatPercent = VATPercent,
                OwnerType = position.OwnerType,
                PackageCode = position.PackageCode,
                CommissionInfo = new YesPosCommissionInfo()
            };
        }

        /// <summary>
        /// Sends the same "Api.GetZReportCount" method as CheckStatus, but through GetZReportCount,
        /// and returns the reply's count data. On failure it returns the device's code and message,
        /// and on a transport failure the offline code.
        /// </summary>
        public async Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam)
        {
            try
            {
                var response = await _yesPosApiService.GetZReportCount(new YesPosGetZReportInfo
                {
                    Method = "Api.GetZReportCount"
                });
                if (!response.IsSuccess)
                {
                    return Result<ZReportCount>.CreateFail(response.Code, response.Message);
                }
                return Result<ZReportCount>.CreateSuccess(response.Data);
            }
            catch (HttpRequestException)
            {
                return Result<ZReportCount>.CreateFail(Constants.VCRIsOffline, null);
            }
        }
    }
}
