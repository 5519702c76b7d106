/*
 * Adapts the Evnovik register API to the desktop-facing VCR provider contract. Each public
 * operation calls one method on the injected API service and checks its Success flag. On success
 * it maps the returned data into the application's models; on failure it turns the API code into a
 * desktop code through FromEvnovikVCRErrorCodeToDesktop and passes the API description through as
 * the message. Sale and refund requests share one mapping from VCRModel, so their item grouping
 * and payment rules stay identical. The only shared state is the API service, whose base address
 * SetBaseUri changes for later calls.
 */
using TelviDor.Application.Contract.Services;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Services;
using TelviDor.WebApi.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.VCR.Models.Evnovik;
using ZReportParam = TelviDor.WebApi.Services.ZReportParam;

namespace TelviDor.WebApi.Services.VCR
{
    public class EvnovikVCRService : IEvnovikVCRProvider
    {
        private readonly ILogger<EvnovikVCRService> _logger;
        private readonly IEvnovikVCRApiService _evnovikVCRApi;
     
        public VCRType VCRType => VCRType.Evnovik;
        
        public EvnovikVCRService(ILogger<EvnovikVCRService> logger, IEvnovikVCRApiService evnovikVCRApi)
        {
            _logger = logger;
            _evnovikVCRApi = evnovikVCRApi;
        }

        /// <summary>
        /// The parameter is not used; only the health call's Success flag is returned, so any API
        /// error becomes false with no code or message.
        /// </summary>
        public async Task<bool> CheckStatus(ZReportParam zReportParam)
        {
            var healthResult = await _evnovikVCRApi.GetEvnovikHealth();
            return healthResult.Success;
        }

        /// <summary>
        /// The shift parameter is not used. On success an empty CloseZReportResponse is returned;
        /// on failure the translated code and the API description are returned.
        /// </summary>
        public async Task<Result<CloseZReportResponse>> CloseZReport(TelviDor.VCR.Params.CloseShiftParam closeShiftParam)
        {
            var closeResult = await _evnovikVCRApi.CloseZReport();
            
            return closeResult.Success
                ? Result<CloseZReportResponse>.CreateSuccess(new CloseZReportResponse())
                : Result<CloseZReportResponse>.CreateFail(FromEvnovikVCRErrorCodeToDesktop(closeResult.Code), closeResult.Description);
        }
        
        /// <summary>
        /// On failure Success keeps its default false and ShiftId stays 0. On success ShiftId comes
        /// from the id of the opened report returned by the API.
        /// </summary>
        public async Task<VCRResponseMin> OpenZReport(TelviDor.VCR.Params.OpenShiftParam openShiftParam)
        {
            var openResult = await _evnovikVCRApi.OpenZReport();
            
            if (!openResult.Success)
            {
                return new VCRResponseMin
                {
                    Error = openResult.Description,
                    ErrorCode = FromEvnovikVCRErrorCodeToDesktop(openResult.Code)
                };
            }
            
            return new VCRResponseMin
            {
                Success = true,
                ShiftId = openResult.Data.Id
            };
        }

        /// <summary>
        /// Reads the current report from the API with no arguments, so the parameter has no effect,
        /// and copies the report field by field into EvnovikVCRZReportInfo.
        /// </summary>
        public async Task<Result<IZReportInfo>> GetZReport(TelviDor.VCR.Params.ZReportInfoParam zReportInfoParam)
        {
            var zReportInfoResult = await _evnovikVCRApi.GetZReportInfo();
            
            if (!zReportInfoResult.Success)
            {
                return Result<IZReportInfo>.CreateFail(
                    FromEvnovikVCRErrorCodeToDesktop(zReportInfoResult.Code),
                    zReportInfoResult.Description);
            }

            // Sequence numbers become strings, and card, cash and VAT totals are explicitly cast
            // to decimal. Number takes the register's shift id, or 0 when the API gives none.
            // Count and AppletVersion are left unset.
            var responseModel = new EvnovikVCRZReportInfo
            {
                CloseTime = zReportInfoResult.Data.CloseTime,
                FirstReceiptSeq = zReportInfoResult.Data.FirstReceiptSeq.ToString(),
                LastReceiptSeq = zReportInfoResult.Data.LastReceiptSeq.ToString(),
                OpenTime = zReportInfoResult.Data.OpenTime,
                TerminalID = zReportInfoResult.Data.TerminalID,
                TotalRefundCard = (decimal)zReportInfoResult.Data.TotalCard.Refund,
                TotalRefundCash = (decimal)zReportInfoResult.Data.TotalCash.Refund,
                TotalRefundVAT = (decimal)zReportInfoResult.Data.TotalVAT.Refund,
                TotalRefundCount = zReportInfoResult.Data.TotalRefundCount,
                TotalSaleCard = (decimal)zReportInfoResult.Data.TotalCard.Sale,
                TotalSaleCash = (decimal)zReportInfoResult.Data.TotalCash.Sale,
                TotalSaleCount = zReportInfoResult.Data.TotalSaleCount,
                TotalSaleVAT = (decimal)zReportInfoResult.Data.TotalVAT.Sale,
                //Custom EvnovikVCR Data
                Number = zReportInfoResult.Data.EvnovikVCRShiftId.GetValueOrDefault()
            };
            
            return Result<IZReportInfo>.CreateSuccess(responseModel);
        }
        
        /// <summary>
        /// Reuses GetZReport, so the count is the report's Number: the register's shift id, or 0
        /// when it is absent. On failure the code and message, already translated by GetZReport,
        /// are passed on unchanged.
        /// </summary>
        public async Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam)
        {
            var zReportInfoResult = await GetZReport(new TelviDor.VCR.Params.ZReportInfoParam());

            return zReportInfoResult.IsSuccess
                ? Result<ZReportCount>.CreateSuccess(new ZReportCount { Count = zReportInfoResult.Value.Number })
                : Result<ZReportCount>.CreateFail(zReportInfoResult.ErrorCode, zReportInfoResult.Message);
        }
        
        
        /// <summary>
        /// Builds the refund from the model, including the reference to the original receipt. A
        /// malformed receipt sequence throws during mapping, before the API is called. On failure
        /// the response has no success part, so its Success is false.
        /// </summary>
        public async Task<VCRResponse> MakeReceiptRefundRequest(VCRModel vcrModel)
        {
            var refund = MapEvnovikModelToVCrRefund(vcrModel);
            var saleResult = await _evnovikVCRApi.MakeRefund(refund);
            if (!saleResult.Success)
            {
                return new VCRResponse
                {
                    Error = saleResult.Description,
                    ErrorCode = FromEvnovikVCRErrorCodeToDesktop(saleResult.Code)
                };
            }

            var response = saleResult.Data;
            // Uses the same success mapping as sales. The QR path is passed as an empty string,
            // and the API's id becomes ResponseId.
            return VCRResponse.CreateSuccess(new VCRSuccessResponse(
                response.TerminalID,
                response.FiscalSign,
                response.Id,
                response.ReceiptSeq,
                response.QRCodeURL,
                "",
                response.DateTime));
        }
        
        /// <summary>
        /// Mirrors MakeReceiptRefundRequest but sends the sale mapping, with the same failure and
        /// success handling.
        /// </summary>
        public async Task<VCRResponse> MakeReceiptSaleRequest(VCRModel vcrModel)
        {
            var sale = MapEvnovikModelToVCrSale(vcrModel);
            var saleResult = await _evnovikVCRApi.MakeSale(sale);
            if (!saleResult.Success)
            {
                return new VCRResponse 
                {
                     Error = saleResult.Description,
                     ErrorCode = FromEvnovikVCRErrorCodeToDesktop(saleResult.Code)
                };
            }

            var response = saleResult.Data;
            return VCRResponse.CreateSuccess(new VCRSuccessResponse(
                response.TerminalID, 
                response.FiscalSign,
                response.Id,
                response.ReceiptSeq,
                response.QRCodeURL, 
                "",
                response.DateTime));
        }

        /// <summary>
        /// Collapses positions that share a ProductId into one item, so the register receives one
        /// line per product rather than one per position.
        /// </summary>
        private EvnovikVCRSale MapEvnovikModelToVCrSale(VCRModel vCRModel)
        {
            // Payments map Coorporate card types to Coorpote and every other card type to Private.
            // Cash maps to Cash, and every other payment type is treated as Card. Items and
            // Payments are left as LINQ queries, so they are evaluated when enumerated, not here.
            var vcrSale = new EvnovikVCRSale
            {                
                CashierName = vCRModel.CashierName,
                ExternalId = vCRModel.Id.ToString(),
                Items = vCRModel.Positions
                    .GroupBy(t => t.ProductId)
                    .Select(p =>
                    {
                        // Barcode, Icps, name, package code, VAT value and owner type come from
                        // the group's first position. Discount, Amount and Quantity are summed,
                        // and non-blank labels from every position are collected. For example, two
                        // positions of product 7 with quantities 1 and 2 and amounts 10 and 20
                        // become one item with quantity 3 and amount 30.
                        var product = p.First();
                        return new EvnovikVCRSaleItem
                        {
                            Barcode = product.Barcode,
                            Discount = p.Sum(a => a.Discount),
                            Icps = product.Icps,
                            Labels = p.Where(t => !string.IsNullOrWhiteSpace(t.Label)).Select(t => t.Label).ToArray(),
                            Name = product.Name,
                            PackageCode = product.PackageCode,
                            Amount = p.Sum(a => a.Amount),
                            Quantity = p.Sum(a => a.Quantity),
                            VatValue = product.VatValue,
                            OwnerType = product.OwnerType
                        };
                    }),
                Payments = vCRModel.Payments.Select(p => new EvnovikVCRPayment
                {
                    Amount = p.Value,
                    CardType = p.CardType == VCRCardType.Coorporate ? EvnovikVCRCardType.Coorpote : EvnovikVCRCardType.Private,
                    Type= p.PaymentType == VcrPaymentType.Cash ? EvnovikVCRSalePaymentType.Cash : EvnovikVCRSalePaymentType.Card
                })
            };

            return vcrSale;
        }
        
        /// <summary>
        /// Reuses the sale mapping for cashier, external id, items and payments, then adds the
        /// reference to the original receipt being refunded.
        /// </summary>
        private EvnovikVCRRefund MapEvnovikModelToVCrRefund(VCRModel vCRModel)
        {
            // The stored text is the fallback, sent unchanged when it cannot be parsed.
            var refundDate = vCRModel.RefundData.DateTime;
            
            // A date that parses under the current culture is rewritten as 14 digits: a four-digit
            // year, then month, day, hour, minute and second with two digits each.
            if (DateTime.TryParse(vCRModel.RefundData.DateTime, out var parsedDateTime))
            {
                refundDate = parsedDateTime.ToString("yyyyMMddHHmmss");
            }
            
            var vcrSale = MapEvnovikModelToVCrSale(vCRModel);

            // ReceiptSeq is read with ulong.Parse, which throws on null, non-numeric or negative
            // text, so RecipeSeq must hold a non-negative integer string.
            var refund = new EvnovikVCRRefund
            {
                CashierName = vcrSale.CashierName,
                ExternalId = vcrSale.ExternalId,
                Items = vcrSale.Items,
                Payments = vcrSale.Payments,
                RefundInfo = new EvnovikVCRRefundData
                {
                    DateTime = refundDate,
                    FiscalSign = vCRModel.RefundData.FiscalSign,
                    ReceiptSeq = ulong.Parse(vCRModel.RefundData.RecipeSeq),
                    TerminalID = vCRModel.RefundData.TerminalId
                }
            };
            
            return refund;
        }

        /// <summary>
        /// Forwards the address to the API service, so it applies to every later call this instance
        /// makes through that service.
        /// </summary>
        public void SetBaseUri(string baseUri)
        {
            _evnovikVCRApi.SetUri(baseUri);
        }
        
        /// <summary>
        /// HttpError becomes RequestTimeout. JSON, unknown, validation and terminal-not-found
        /// errors, plus any unlisted code, become SomethingWentWrong. Every other listed error maps
        /// to the desktop constant of the same name. The EvnovikVCRError members must be
        /// compile-time constants for these switch patterns.
        /// </summary>
        private static int FromEvnovikVCRErrorCodeToDesktop(int code)
        {            
            return code switch
            {
                EvnovikVCRError.HttpError => Constants.RequestTimeout,
                EvnovikVCRError.JsonError => Constants.SomethingWentWrong,
                EvnovikVCRError.UnknownError => Constants.SomethingWentWrong,
                EvnovikVCRError.ValidationError => Constants.SomethingWentWrong,
                EvnovikVCRError.TerminalIdNotFound => Constants.SomethingWentWrong,
                EvnovikVCRError.CannotCloseEmptyZReport => Constants.CannotCloseEmptyZReport,
                EvnovikVCRError.OpenZReport => Constants.OpenZReport,
                EvnovikVCRError.SyncZReport => Constants.SyncZReport,
                EvnovikVCRError.MarkingValidationFailed => Constants.MarkingValidationFailed,
                EvnovikVCRError.OfflineAccessError => Constants.OfflineAccessError,
                EvnovikVCRError.SaleIsAlreadyRefunded => Constants.SaleIsAlreadyRefunded,
                EvnovikVCRError.ShiftIdDoesntHaveZReportIndex => Constants.ShiftIdDoesntHaveZReportIndex,
                EvnovikVCRError.InvalidLabel => Constants.InvalidLabel,
                EvnovikVCRError.LabelDoesntBelongYou => Constants.LabelDoesntBelongYou,
                EvnovikVCRError.LabelsLenghtDoesntMatchItemQty => Constants.LabelsLenghtDoesntMatchItemQty,
                EvnovikVCRError.LabelDoesntMatchIcps => Constants.LabelDoesntMatchIcps,
                EvnovikVCRError.LabelIsProccessing => Constants.LabelIsProccessing,
                EvnovikVCRError.LabelOutofSale => Constants.LabelOutofSale,
                _ => Constants.SomethingWentWrong,
            };
        }
    }

    /// <summary>
    /// Report data produced by GetZReport. IsOpen and IsClosed are derived from the two time
    /// strings rather than stored.
    /// </summary>
    public class EvnovikVCRZReportInfo : IZReportInfo
    {
        public string AppletVersion { get; set; }
        public int TotalRefundCount { get; set; }
        public int Count { get; set; }
        public decimal TotalSaleVAT { get; set; }
        public decimal TotalSaleCard { get; set; }
        public decimal TotalRefundCard { get; set; }
        public decimal TotalRefundVAT { get; set; }
        public string FirstReceiptSeq { get; set; }
        public string LastReceiptSeq { get; set; }
        public string TerminalID { get; set; }
        public decimal TotalRefundCash { get; set; }
        public decimal TotalSaleCash { get; set; }
        public string OpenTime { get; set; }
        public string CloseTime { get; set; }
        public int Number { get; set; }
        public int TotalSaleCount { get; set; }
        /// <summary>
        /// Open only when an open time exists and no close time does. With both times empty the
        /// report counts as closed, since IsClosed is simply the negation.
        /// </summary>
        public bool IsOpen => string.IsNullOrEmpty(CloseTime) && !string.IsNullOrEmpty(OpenTime);
        public bool IsClosed => !IsOpen;
    }
}
