/*
 * Turns a VCRModel receipt into Smartone sale and refund requests, and turns Smartone sale
 * responses back into VCRResponse results. BuildSmartoneData does the main work: it totals cash
 * and card payments, computes the receipt amount from positions net of discount, converts each
 * position through ToSmartoneItem, and adds at most one extra card payment. The refund request
 * reuses that sale build and adds the parent document id and, when stored refund JSON exists, the
 * earlier sale's check number and Rrn. The string constants are the card-type and tax codes placed
 * in the request fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Mapper
{
    public static class SmartOneMapper
    {
        private const string DefaultCurrency = "UZS";

        /// <summary>
        /// Card type sent when no payment is marked corporate.
        /// </summary>
        public const string PrivateCard = "2";

        public static SmartoneSaleRequest BuildSmartoneData(this WebApi.Models.VCRModel vcrModel)
        {
            // Null payment or position lists are treated as empty, so all sums come out as 0
            // instead of throwing.
            var payments = vcrModel.Payments ?? Enumerable.Empty<VCRPayment>();
            var positions = vcrModel.Positions ?? Enumerable.Empty<VCRPosition>();

            long cashAmount = payments.Where(p => p.PaymentType == VcrPaymentType.Cash).Sum(p => p.Value);
            long cardAmount = payments.Where(p => p.PaymentType == VcrPaymentType.Card).Sum(p => p.Value);
            // The receipt amount is the sum of Amount − Discount per position. For example,
            // positions (10000, discount 1000) and (5000, discount 0) give 14000. Each item's
            // ItemAmount in ToSmartoneItem uses the same term, so the items add up to Amount.
            long totalAmount = positions.Sum(p => p.Amount - p.Discount);
            // If any single payment has a corporate card, the whole card amount is tagged
            // corporate.
            bool isCorporate = payments.Any(p => p.CardType == VCRCardType.Corporate);

            var extraPayments = BuildExtraPayments(cardAmount, isCorporate);

            // DocTime is server local time formatted as text. A refund copies this value rather
            // than calling DateTime.Now again.
            return new SmartoneSaleRequest
            {
                DocTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                EmployeeName = vcrModel.CashierName,
                Amount = totalAmount,
                Currency = DefaultCurrency,
                DepartmentName = vcrModel.CompanyName,
                DepartmentCode = vcrModel.CompanINN,
                Items = positions.Select(ToSmartoneItem).ToList(),
                Payments = new SmartonePayments { CashAmount = cashAmount },
                ExtraPayments = extraPayments
            };
        }

        private static VCR.Models.Smartone.SmartoneSaleResponse? DeserializePreviousSale(string? json)
        {
            // Empty or whitespace JSON yields null, so the refund's CheckNum and Rrn stay null.
            if (string.IsNullOrWhiteSpace(json))
                return null;

            return JsonConvert.DeserializeObject<VCR.Models.Smartone.SmartoneSaleResponse>(json);
        }

        private static List<SmartoneExtraPayment>? BuildExtraPayments(long cardAmount, bool isCorporate)
        {
            // With no positive card total, ExtraPayments is null rather than an empty list.
            // Otherwise it holds one entry for the full card amount.
            if (cardAmount <= 0) return null;
            
            return new List<SmartoneExtraPayment>
            {
                new()
                {
                    Amount = cardAmount,
                    Code = "V",
                    TrxParams = new SmartoneTrxParams
                    {
                        CardType = isCorporate ? CoorporateCard : PrivateCard
                    }
                }
            };
        }

        /// <summary>
        /// Same as BuildSmartoneData. It exists as the sale counterpart of ToSmartoneRefundRequest.
        /// </summary>
        public static SmartoneSaleRequest ToSmartoneSaleRequest(this WebApi.Models.VCRModel vcrModel)
        {
            return vcrModel.BuildSmartoneData();
        }

        public static SmartoneRefundRequest ToSmartoneRefundRequest(this WebApi.Models.VCRModel vcrModel)
        {
            // The refund is rebuilt from the current model's positions and payments, so its Amount
            // and OriginAmount are equal and both come from this build.
            var baseSale = vcrModel.BuildSmartoneData();
            // RefundData may be null, in which case no earlier sale is read.
            var previousSale = DeserializePreviousSale(vcrModel.RefundData?.JsonData);

            return new SmartoneRefundRequest
            {
                DocTime = baseSale.DocTime,
                DocNumber= null,
                EmployeeName = baseSale.EmployeeName,
                Amount = baseSale.Amount,
                Currency = baseSale.Currency,
                Items = baseSale.Items,
                Payments = baseSale.Payments,
                DepartmentCode = baseSale.DepartmentCode,
                DepartmentName = baseSale.DepartmentName,
                ExtraPayments = baseSale.ExtraPayments,
                ParentDocId = vcrModel.VCRId,
                OriginAmount = baseSale.Amount,
                CheckNum = previousSale?.CheckNum,
                Rrn = previousSale?.Rrn
            };
        }

        public static SmartoneItem ToSmartoneItem(VCRPosition position)
        {
            // ItemAmount is net of Discount, while Discount is also sent separately.
            return new SmartoneItem
            {
                ItemName = position.Name,
                ItemCode = position.Icps,
                ItemQRCode = position.Label,
                ItemQty = position.Quantity,
                ItemAmount = position.Amount - position.Discount,
                Discount = position.Discount,
                ItemUnitCode = position.PackageCode,
                ItemTaxes = new List<SmartoneItemTax>
                {
                    new SmartoneItemTax
                    {
                        TaxName = "QQS",
                        TaxPrc = position.VatValue,
                        CalcType = 1,
                        TaxCode = position.VatValue == 0 ? VAT0 : VAT12
                    }
                },
                ItemBarcode = position.Barcode
            };
        }

        public const string VAT12 = "6";

        public const string VAT0 = "1";

        public const string CoorporateCard = "1";


        /// <summary>
        /// DocumentID is turned into a string, FiscalID fills two consecutive constructor
        /// arguments, a null FiscalUrl becomes empty, and the raw json is passed through last.
        /// </summary>
        public static WebApi.Services.VCR.VCRResponse MapToSuccessResponse(this VCR.Models.Smartone.SmartoneSaleResponse result, string json)
        {
            return WebApi.Services.VCR.VCRResponse.CreateSuccess(new WebApi.Services.VCR.VCRSuccessResponse
            (
                result.DocumentID.ToString(),
                result.FiscalID,
                result.FiscalID,
                result.FiscalNum,
                result.FiscalUrl ?? string.Empty,
                string.Empty,
                result.DocTime, 
                json
            ));
        }
        
        /// <summary>
        /// Uses the response Message when present, otherwise text built from Code, and always sets
        /// the shared VCR error code.
        /// </summary>
        public static WebApi.Services.VCR.VCRResponse MapToErrorResponse(this VCR.Models.Smartone.SmartoneSaleResponse result)
        {
            return new WebApi.Services.VCR.VCRResponse
            {
                ErrorCode = Shared.Constants.VCRError,
                Error = result.Message ?? $"Error code: {result.Code}"
            };
        }

    }
}
