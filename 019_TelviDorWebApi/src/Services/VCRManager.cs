/*
 * Builds fiscal receipts for orders and sends them to a cash register provider as sales or
 * refunds. The sale methods and Refund call GetModel, which loads the order's items, any service
 * line, payments and cached settings. It then uses ToVCRPositions to make minor-unit receipt lines
 * with discount and VAT, and ToVCRPayments to fold payments into cash and cashless entries that
 * match the lines' total. After the provider accepts a receipt, the response is stored as an
 * OrderVCRSale or OrderVCRRefund row. The provider instance is cached in _service by GetService,
 * so GetService has to run on an instance before any MakeReceipt call uses it. The Z-report
 * methods only forward parameters to the provider.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.VCR.Models;
using TelviDor.VCR.Options;
using TelviDor.VCR.Params;
using TelviDor.WebApi.Factory;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Services.VCR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace TelviDor.WebApi.Services;

public class VCRManager : IVCRManager
{
    /// <summary>
    /// Provider resolved on the first GetService call and reused for every later call on this
    /// instance; the base URI given on that first call stays in place.
    /// </summary>
    private IVCRProvider _service;

    private readonly ILogger<VCRManager> _logger;
    private readonly ITasnifProductValidator _tasnifProductValidator;
    private readonly IMemoryCache _memoryCache;
    private readonly VCRFactory _vCRFactory;
    private readonly TelviDorDbContext _dbContext;
    /// <summary>
    /// Barcode written into product lines whose own barcode is blank; taken from options, and the
    /// public setter lets callers replace it after construction.
    /// </summary>
    public string FillEmptyBarcodeWith { get; set; }
    /// <summary>
    /// Key handed to HashDecryptor to turn a device's stored HashedPassword back into the plain
    /// password used for the Auth header in GetModel.
    /// </summary>
    private readonly string _passwordKey;


    public VCRManager(ILogger<VCRManager> logger, ITasnifProductValidator tasnifProductValidator,
        IMemoryCache memoryCache, IOptions<VCROption> options, VCRFactory vCRFactory, TelviDorDbContext dbContext)
    {
        _logger = logger;
        _tasnifProductValidator = tasnifProductValidator;
        _memoryCache = memoryCache;
        _vCRFactory = vCRFactory;
        _dbContext = dbContext;
        FillEmptyBarcodeWith = options.Value.FillEmptyBarcodesWith;
        _passwordKey = options.Value.PasswordKey;
    }

    /// <summary>
    /// Resolves or reuses the provider for the given URL, then forwards the status check unchanged.
    /// </summary>
    public async Task<bool> CheckStatus(ZReportParam zReportParam)
    {
        var service = await GetService(zReportParam.Url);

     return   await service.CheckStatus(zReportParam);
    }
    /// <summary>
    /// Sells an order through a caller-chosen device. A failure to build the model comes back as a
    /// VCRResponse carrying that message and code, and nothing is sent or saved. A provider success
    /// is recorded against the order before returning.
    /// </summary>
    public async Task<VCRResponse> SaleFromDesktop(int orderId, VCRDevice vcrDevice)
    {
        var service = await GetService(vcrDevice.Url);
        // GetModel builds the whole receipt; it runs after GetService, so the provider is already
        // cached when MakeReceiptSaleRequest reads _service.
        var vcrModelResult = await GetModel(orderId,vcrDevice);

        if (!vcrModelResult.IsSuccess)
        {
            return new VCRResponse
            {
                Error = vcrModelResult.Message,
                ErrorCode = vcrModelResult.ErrorCode
            };
        }

        var result = await MakeReceiptSaleRequest(vcrModelResult.Value);

        if (result.Success)
        {
            // EF's FindAsync first checks the change tracker, so this normally returns the same
            // order entity GetModel already loaded.
            var order = await _dbContext.Orders.FindAsync(orderId);

            // The provider's receipt data is kept with state Sale; Refund later looks this row up
            // by OrderId and needs that state.
            var orderVcrSale = new OrderVCRSale
            {
                GeneratedId = order.Id.ToString(),
                FiscalSign = result.SuccessResponse.FiscalSign,
                OrderId = order.Id,
                QrCodeURL = result.SuccessResponse.QrCodeURL,
                QrPath = result.SuccessResponse.QrPath,
                RecipeNumber = result.SuccessResponse.RecipeNumber,
                ResponseId = result.SuccessResponse.ResponseId,
                State = OrderVCRState.Sale,
                VCRDeviceId = vcrDevice.Id,
                TerminalId = result.SuccessResponse.TerminalId,
                DateTime = result.SuccessResponse.DateTime,
                DataJson = result.SuccessResponse.DataJson
            };
            // Positions hold CalculatedVatValue in minor units, so dividing by 100 gives the
            // major-unit total; for example 1071 and 536 give 16.07. VATPercent is above zero only
            // when UseVAT is on, and in that case every position carries a computed value rather
            // than -1.
            order.VATTotal = vcrModelResult.Value.VATPercent > 0
                ? vcrModelResult.Value.Positions.Sum(t => t.CalculatedVatValue / 100m)
                : 0;
            order.SendedToTax = true;
            // Marks the two changed columns explicitly so the update writes them with the new sale
            // row.
            _dbContext.Entry(order).Property(x => x.SendedToTax).IsModified = true;
            _dbContext.Entry(order).Property(x => x.VATTotal).IsModified = true;
            _dbContext.OrderVCRSales.Add(orderVcrSale);

            // One save stores both the order update and the new OrderVCRSale row.
            await _dbContext.SaveChangesAsync(default);
        }

        // Only this exact provider error text is mapped to code 50022; every other result,
        // successful ones included, keeps the provider's code.
        result.ErrorCode = result.Error == "cannot connect card" ? 50022 : result.ErrorCode;
        return result;
    }

    /// <summary>
    /// Same sale flow as SaleFromDesktop, but the device comes from
    /// ApplicationSetting.ExternalVCRDeviceId, and the error code is returned without the 50022
    /// mapping.
    /// </summary>
    public async Task<VCRResponse> SaleFromExternal(int orderId)
    {
        var setting = await _dbContext.ApplicationSetting.FirstOrDefaultAsync();

        var vcrDevice = await _dbContext.VCRDevices.FirstOrDefaultAsync(x => x.Id == setting.ExternalVCRDeviceId);

        // An unknown device id returns a response with only Error set, before any provider is
        // resolved.
        if (vcrDevice == null)
        {
            {
                return new VCRResponse
                {
                    Error = $"VCR {setting.ExternalVCRDeviceId} не найден"
                };
            }
        }

        var service = await GetService(vcrDevice.Url);
        var vcrModelResult = await GetModel(orderId,vcrDevice);

        if (!vcrModelResult.IsSuccess)
        {
            return new VCRResponse
            {
                Error = vcrModelResult.Message,
                ErrorCode = vcrModelResult.ErrorCode
            };
        }

        var result = await MakeReceiptSaleRequest(vcrModelResult.Value);

        if (result.Success)
        {
            var order = await _dbContext.Orders.FindAsync(orderId);

            var orderVcrSale = new OrderVCRSale
            {
                GeneratedId = order.Id.ToString(),
                FiscalSign = result.SuccessResponse.FiscalSign,
                OrderId = order.Id,
                QrCodeURL = result.SuccessResponse.QrCodeURL,
                QrPath = result.SuccessResponse.QrPath,
                RecipeNumber = result.SuccessResponse.RecipeNumber,
                ResponseId = result.SuccessResponse.ResponseId,
                State = OrderVCRState.Sale,
                VCRDeviceId = vcrDevice.Id,
                TerminalId = result.SuccessResponse.TerminalId,
                DateTime = result.SuccessResponse.DateTime,
                DataJson = result.SuccessResponse.DataJson
            };
            order.VATTotal = vcrModelResult.Value.VATPercent > 0
                ? vcrModelResult.Value.Positions.Sum(t => t.CalculatedVatValue / 100m)
                : 0;
            order.SendedToTax = true;
            _dbContext.Entry(order).Property(x => x.SendedToTax).IsModified = true;
            _dbContext.Entry(order).Property(x => x.VATTotal).IsModified = true;
            _dbContext.OrderVCRSales.Add(orderVcrSale);

            await _dbContext.SaveChangesAsync(default);
        }

        return result;
    }


    /// <summary>
    /// Refunds a previously fiscalised order. It needs a stored sale in Sale state and no refund
    /// yet, rebuilds the receipt from the current order data, checks marked products, and sends the
    /// refund tied to the original receipt's ResponseId.
    /// </summary>
    public async Task<Result<OrderVCRRefund>> Refund(int orderId)
    {
        var order = await _dbContext.Orders.FindAsync(orderId);

        // Orders never sent to tax are refused with the EntityNotFound constant.
        if (!order.SendedToTax)
        {
            return Result<OrderVCRRefund>.CreateFail(Constants.EntityNotFound);
        }

        // Loads the sale together with its device, which supplies the URL and credentials, and any
        // existing refund, which blocks a repeat.
        var vcrSale = await _dbContext.OrderVCRSales
            .Include(t => t.VCRDevice)
            .Include(t => t.OrderVCRRefund)
            .Where(t => t.OrderId == order.Id)
            .FirstOrDefaultAsync();

        // Refuses with code -1 when there is no sale row or the order's linked sale is not in Sale
        // state.
        if (vcrSale == null || order.VCRSale.State != OrderVCRState.Sale)
        {
            return Result<OrderVCRRefund>.CreateFail(-1);
        }

        // A sale can be refunded once; the existing refund's date and QR URL are logged before
        // failing.
        if (vcrSale.OrderVCRRefund != null)
        {
            _logger.LogWarning("Невозможно отменить фискальный чек он ужен отменен:{Date} | QR:{QR}",
                vcrSale.OrderVCRRefund.DateTime, vcrSale.OrderVCRRefund.QrCodeURL);
            return Result<OrderVCRRefund>.CreateFail(-1);
        }

        var service = await GetService(vcrSale.VCRDevice.Url);
        // GetModel also fills RefundData from the stored OrderVCRSale, so the rebuilt model
        // carries the original receipt's fiscal sign, sequence and terminal.
        var vcrModelResult = await GetModel(orderId, vcrSale.VCRDevice);

        if (!vcrModelResult.IsSuccess)
        {
            return Result<OrderVCRRefund>.CreateFail(vcrModelResult.ErrorCode, vcrModelResult.Message);
        }

        // Collects labelled lines per product for the mark check. Quantity is in thousandths, so
        // three labelled lines of one product, each with Quantity 1000, give Qty 3 and three
        // marks.
        var productValidationOnkms = vcrModelResult.Value.Positions
            .Where(t => !string.IsNullOrWhiteSpace(t.Label) && t.ProductId > 0)
            .GroupBy(t => t.ProductId)
            .Select(t => new ProductValidationOnkm
            {
                ProductId = t.Key,
                Marks = t.Select(f => f.Label),
                Qty = t.Sum(f => f.Quantity / (decimal)1000)
            });

        // Unlabelled receipts skip the mark check entirely.
        if (productValidationOnkms.Any())
        {
            // A failed mark check stops the refund before anything reaches the provider, and its
            // code and message are passed back.
            var productValidationResult =
                await _tasnifProductValidator.CheckMarkProductCanBeSold(productValidationOnkms, true);
            if (!productValidationResult.IsSuccess)
            {
                return Result<OrderVCRRefund>.CreateFail(productValidationResult.ErrorCode,
                    productValidationResult.Message);
            }
        }

        // Links the refund to the original sale through the provider's ResponseId stored at sale
        // time.
        vcrModelResult.Value.VCRId = vcrSale.ResponseId;
        var response = await MakeReceiptRefundRequest(vcrModelResult.Value);
        // Stays null when the provider rejects the refund, so the returned Value is null on
        // failure.
        OrderVCRRefund orderVCRRefund = null;

        if (response.Success)
        {
            // The refund row points at the order's linked sale and copies the provider's receipt
            // fields.
            orderVCRRefund = new OrderVCRRefund
            {
                ResponseId = response.SuccessResponse.ResponseId,
                FiscalSign = response.SuccessResponse.FiscalSign,
                OrderVCRSaleId = order.VCRSale.Id,
                QrCodeURL = response.SuccessResponse.QrCodeURL,
                TerminalId = response.SuccessResponse.TerminalId,
                QrPath = response.SuccessResponse.QrPath,
                RecipeNumber = response.SuccessResponse.RecipeNumber,
                DateTime = response.SuccessResponse.DateTime
            };
            _dbContext.OrderVCRRefunds.Add(orderVCRRefund);
            await _dbContext.SaveChangesAsync(default);
        }


        // Mirrors the provider response, with the same 50022 mapping for the card-connection error
        // text as the desktop sale.
        return new Result<OrderVCRRefund>
        {
            IsSuccess = response.Success,
            Message = response.Error,
            ErrorCode = response.Error == "cannot connect card" ? 50022 : response.ErrorCode,
            Value = orderVCRRefund
        };
    }

    /// <summary>
    /// Uses the cached _service directly without GetService, so it needs an earlier GetService call
    /// on this instance.
    /// </summary>
    public async Task<VCRResponse> MakeReceiptRefundRequest(VCRModel vcrModel)
    {
        var response = await _service.MakeReceiptRefundRequest(vcrModel);
        return response;
    }
    
    /// <summary>
    /// Like the refund request, this reads _service without resolving it; callers run GetService
    /// first.
    /// </summary>
    private async Task<VCRResponse> MakeReceiptSaleRequest(VCRModel vcrModel)
    {
        var response = await _service.MakeReceiptSaleRequest(vcrModel);
        return response;
    }

    /// <summary>
    /// Assembles the full receipt model for an order in this order: item lines, optional service
    /// line, positions, payments reconciled to the positions total, the cash-versus-ICPS check,
    /// then settings, cashier, credentials and data from any earlier sale. The first failing step's
    /// code and message are returned.
    /// </summary>
    private async Task<Result<VCRModel>> GetModel(int orderId, VCRDevice vCRDevice)
    {
        var order = await _dbContext.Orders.FindAsync(orderId);

        // Each order item becomes an untracked CustomPosition with product data copied in; the
        // final true marks these as product lines, while the service line below passes false.
        var orderItems = await _dbContext.OrderItems
            .Where(t => t.OrderId == orderId)
            .Select(t => new CustomPosition(t.Count, t.Price, t.ProductId, t.Total, t.IsTakeAway,
                t.Product.Title, t.Labels,
                t.Created, t.GroupNumber, t.OrderId, t.WorkerId, t.Id, t.UseInServicePercentage,
                t.Product.UseLabel,
                t.Product.Icps, t.Product.BarCode, t.Product.PackageCode, t.Product.OwnerType, true))
            .AsNoTracking()
            .ToListAsync();

        // A service line is added only when the order is flagged HasService and at least one of
        // its service items is not cancelled.
        if (order.HasService)
        {
            var hasServiceRow = await _dbContext.OrderServiceItems.AnyAsync(t =>
                t.OrderId == orderId && !t.IsCanceled);
            if (hasServiceRow)
            {
                // Service title and codes come from the first service item found for the order,
                // with no filter on IsCanceled.
                var value = await _dbContext.OrderServiceItems.Where(f => f.OrderId == orderId)
                    .Select(t => new
                    {
                        t.Service.Icps,
                        t.Service.PackageCode,
                        t.Service.BarCode,
                        t.Service.Title,
                        t.Service.UseServicePercentage
                    }).FirstOrDefaultAsync();
                var serviceIntervals = await _dbContext.OrderServiceItemIntervals
                    .Where(t => t.OrderServiceItem.OrderId == orderId).ToListAsync();
                var servicePrice = order.ServiceItemCost;
                // The service is one unit priced at order.ServiceItemCost, with product id 0 and
                // owner Company.
                orderItems.Add(new CustomPosition(1, servicePrice, 0, servicePrice, false, value.Title, default,
                    DateTime.Now,
                    1, orderId, default, 0, value.UseServicePercentage, default, value.Icps, value.BarCode,
                    value.PackageCode, OwnerType.Company, false));
            }
        }

        // Turns positions into receipt lines; a failure such as a missing ICPS or a label mismatch
        // ends model building here.
        var positionsResult = ToVCRPositions(orderItems, order);
        if (!positionsResult.IsSuccess)
        {
            return Result<VCRModel>.CreateFail(positionsResult.ErrorCode, positionsResult.Message);
        }


        //Предоплаты
        var preOrderPrepayments = await _dbContext.GetOrderPreorderPrepayments(orderId);


        //Оплаты обычные
        var orderPayments = await _dbContext.OrderPayments
            .AsNoTracking()
            .Where(t => t.OrderId == orderId)
            .Select(t => new PaymentVCRData(t.PaymentMethod.GuidId, t.PaymentMethod.Type, t.PaymentAmount))
            .ToListAsync();

        // The payments must match this minor-unit total of discounted lines; for example lines of
        // 150000 and 30000 with a 10000 discount on the first give 170000.
        var expectedTotalMinor = positionsResult.Value.Sum(p => p.Amount - p.Discount);

        // Ordinary payments and preorder prepayments are merged before conversion, and the order's
        // change is subtracted from cash there.
        var vcrPaymentsResult =
            ToVCRPayments(
                orderPayments.Concat(preOrderPrepayments.Select(t =>
                    new PaymentVCRData(t.GuidId, t.PaymentType, t.Amount))),
                order.Change, expectedTotalMinor);


        if (!vcrPaymentsResult.IsSuccess)
        {
            return Result<VCRModel>.CreateFail(vcrPaymentsResult.ErrorCode, vcrPaymentsResult.Message);
        }

        // Runs after both conversions because the rule needs the final positions and the payment
        // types together.
        var preValidation =
            await ValidateIcpsAndPaymentMethods(positionsResult.Value, vcrPaymentsResult.Value);

        if (!preValidation.IsSuccess)
        {
            return Result<VCRModel>.CreateFail(preValidation.ErrorCode, preValidation.Message);
        }

        // ToVCRPositions already failed when this cache entry was missing, so the settings read
        // here come from the same key.
        var vcrSetting = _memoryCache.Get<VCRSetting>("VCR_Setting");
        var worker = await _dbContext.Workers.FindAsync(order.WorkerCloseId);
        var auth = string.Empty;
        // Credentials are sent as base64 of UTF-8 "login:password" only when both login and stored
        // password are non-blank; otherwise Auth is an empty string.
        if (!string.IsNullOrWhiteSpace(vCRDevice.Login) && !string.IsNullOrWhiteSpace(vCRDevice.HashedPassword))
        {
            var decryptedPassword =
                HashDecryptor.DecryptCipherTextToPlainText(vCRDevice.HashedPassword, _passwordKey);
            var byteArray = Encoding.UTF8.GetBytes($"{vCRDevice.Login}:{decryptedPassword}");
            auth = Convert.ToBase64String(byteArray);
        }


        // On a first sale there is no row yet, so every RefundData field is null; on a refund it
        // holds the original receipt's data.
        var orderVcrSale = await _dbContext.OrderVCRSales.FirstOrDefaultAsync(t => t.OrderId == order.Id);

        var refundData = new RefundData()
        {
            DateTime = orderVcrSale?.DateTime,
            FiscalSign = orderVcrSale?.FiscalSign,
            RecipeSeq = orderVcrSale?.RecipeNumber,
            TerminalId = orderVcrSale?.TerminalId,
            JsonData = orderVcrSale?.DataJson
        };

        // VATPercent is sent as zero when UseVAT is off, which SaleFromDesktop and
        // SaleFromExternal use to decide whether to store a VAT total.
        var vcrModel = new VCRModel()
        {
            Id = order.Id.ToString(),
            Payments = vcrPaymentsResult.Value,
            Positions = positionsResult.Value,
            CompanINN = vcrSetting.CompnayINN,
            CompanyAddress = vcrSetting.CompnayAddress,
            CompanyName = vcrSetting.CompanyName,
            VATPercent = vcrSetting.UseVAT ? vcrSetting.VATPercent : 0,
            CashierName = worker?.Name,
            Auth = auth,
            RefundData = refundData,
            MerchantId = vCRDevice.MerchantId,
            Latitude = vcrSetting.Latitude,
            Longitude = vcrSetting.Longitude,
        };

        return Result<VCRModel>.CreateSuccess(vcrModel);
    }


    /// <summary>
    /// Reduces payments to at most one Cash and one CashLess entry in minor units, net of change.
    /// It then moves any rounding gap onto one entry so the sum equals expectedTotalMinor exactly.
    /// </summary>
    private Result<IEnumerable<VCRPayment>> ToVCRPayments(
        IEnumerable<PaymentVCRData> orderPayments, decimal change, long expectedTotalMinor)
    {
        // Only null is rejected; an empty sequence continues.
        if (orderPayments == null)
        {
            return Result<IEnumerable<VCRPayment>>.CreateFail("Payments are empty");
        }


        // Non-cash payments are split by whether they use the one specific payment method id; two
        // resulting groups mean that method is mixed with other card methods, which fails.
        bool hasCorporate = orderPayments
            .Where(t => t.PaymentType != PaymentType.Cash)
            .Select(t => new { IsCorporate = t.GuidId == "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC" })
            .GroupBy(t => t.IsCorporate)
            .Count() > 1;

        if (hasCorporate)
        {
            return Result<IEnumerable<VCRPayment>>.CreateFail(Constants
                .PaymentMethodsContainsMoreThanOneCardTypeWithSelectedCorporative);
        }

        // Payments of the same type are summed, so several card payments become one amount.
        var grouped = orderPayments
            .GroupBy(p => p.PaymentType)
            .Select(g => new
            {
                Type = g.Key,
                Amount = g.Sum(x => x.Amount),
                UIds = g.Select(x => x.GuidId).ToList()
            })
            .ToList();

        var items = new List<(VcrPaymentType type, long amountMinor, VCRCardType cardType)>();

        var cashSum = grouped.Where(x => x.Type == PaymentType.Cash).Sum(x => x.Amount);
        var cardSum = grouped.Where(x => x.Type != PaymentType.Cash).Sum(x => x.Amount);

        // Change may exceed the cash received by at most 0.0001 before the payment set is
        // rejected.
        if (change > cashSum + 0.0001m)
        {
            return Result<IEnumerable<VCRPayment>>.CreateFail("Change is greater than cash amount");
        }

        if (cashSum > 0)
        {
            // Cash is reported net of change and never below zero; the cash entry carries
            // VCRCardType.Uzcard because the tuple needs a card type.
            var cashNetMajor = cashSum - change;
            if (cashNetMajor < 0)
            {
                cashNetMajor = 0;
            }

            items.Add((VcrPaymentType.Cash, ToMinor(cashNetMajor), VCRCardType.Uzcard));
        }

        if (cardSum > 0)
        {
            // All non-cash money goes into one CashLess entry typed Humo when any non-cash payment
            // uses the specific method id, and Uzcard otherwise.
            bool isHumo = orderPayments.Any(p =>
                p.PaymentType != PaymentType.Cash && p.GuidId == "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC");
            var cardType = isHumo ? VCRCardType.Humo : VCRCardType.Uzcard;
            items.Add((VcrPaymentType.CashLess, ToMinor(cardSum), cardType));
        }


        long cashMinorRaw =
            items.Sum(t => t.amountMinor); // sum of Type=1 + Type=2 after change applied (minor units)
        long deltaMinor = expectedTotalMinor - cashMinorRaw;

        if (deltaMinor != 0)
        {
            int cashIdx = items.FindIndex(t => t.type == VcrPaymentType.Cash);
            int targetIdx = cashIdx >= 0 ? cashIdx : (items.Count - 1);

            long newVal = items[targetIdx].amountMinor + deltaMinor;
            // A correction that would push the target entry below zero rejects the payments
            // instead of sending a negative amount.
            if (newVal < 0)
            {
                return Result<IEnumerable<VCRPayment>>.CreateFail(
                    "Payments total after reconciliation would become negative");
            }

            items[targetIdx] = (items[targetIdx].type, newVal, items[targetIdx].cardType);
        }


        // Entries that end at zero are dropped, so a fully offset cash entry is not sent.
        var payments = items
            .Where(p => p.amountMinor > 0)
            .Select(p => new VCRPayment
            {
                PaymentType = p.type,
                Value = p.amountMinor,
                CardType = p.cardType
            })
            .ToList();


        var finalSum = payments.Sum(x => x.Value);

        // Final guard that the amounts sent to the register add up to the positions total.
        if (finalSum != expectedTotalMinor)
        {
            return Result<IEnumerable<VCRPayment>>.CreateFail(
                $"Reconciliation failed: total {finalSum} != expected {expectedTotalMinor}");
        }


        return Result<IEnumerable<VCRPayment>>.CreateSuccess(payments);
    }

    /// <summary>
    /// When any MxikPrefixes are configured and the receipt includes cash, any line whose ICPS
    /// starts with one of those prefixes fails the receipt. An empty prefix table disables the
    /// check.
    /// </summary>
    private async Task<Result> ValidateIcpsAndPaymentMethods(IEnumerable<VCRPosition> vCRPositions,
        IEnumerable<VCRPayment> vCRPayments)
    {
        var mxikPrefixList = await _dbContext.MxikPrefixes.Select(t => t.Value).ToListAsync();
        if (!mxikPrefixList.Any())
        {
            return Result.Success;
        }

        if (vCRPayments.Any(t => t.PaymentType == VcrPaymentType.Cash))
        {
            foreach (var position in vCRPositions)
            {
                // The first matching line is logged and ends the check; later lines are not
                // examined.
                if (mxikPrefixList.Any(prefix => position.Icps.StartsWith(prefix)))
                {
                    _logger.LogError("{Product} с Икпу:{Icps} нельзя пробивать с наличными", position.Name,
                        position.Icps);
                    return Result.CreateFail(Constants.Tabak_And_Alcho_UnableSoldViaCash);
                }
            }
        }

        return Result.Success;
    }

    /// <summary>
    /// Builds receipt lines in minor units: product lines grouped by product and price, optional
    /// service commission, proportional discount, and VAT counted inside each discounted line, plus
    /// an undiscounted delivery line. Missing ICPS or labels fail with the affected titles.
    /// </summary>
    private Result<IEnumerable<VCRPosition>> ToVCRPositions(IEnumerable<IPosition> positions, Order order)
    {
        // Configs
        var vcrSetting = _memoryCache.Get<VCRSetting>("VCR_Setting");
        // Without the cached settings no service, delivery or VAT data is available, so conversion
        // fails at once.
        if (vcrSetting == null)
            return Result<IEnumerable<VCRPosition>>.CreateFail("VCR setting not found");

        // Services & delivery from config
        var deliverPrice = order.DeliveryPriceIncluded ? order.DeliverPrice : 0m;

        // Title fallbacks apply only when the settings hold null, not an empty string.
        var serviceTitle = vcrSetting.ServiceTitle ?? "Обслуживание";
        var serviceBarcode = vcrSetting.ServiceBarcode;
        var serviceIcps = vcrSetting.ServiceIcps;
        var deliverTitle = vcrSetting.DeliverTitle ?? "Доставка";
        var deliverBarcode = vcrSetting.DeliverBarcode;
        var deliverIcps = vcrSetting.DeliverIcps;

        var vatPercent = vcrSetting.VATPercent; // e.g. 12
        var servicePackageCode = vcrSetting.ServicePackageCode;
        var deliverPackageCode = vcrSetting.DeliverPackageCode;
        var useVatFlag = vcrSetting.UseVAT;


        // 1) Base (before discount) sum over EligibleForDiscount lines
        var baseEidBeforeDiscount = order.OrderItems
            .Where(x => x.UseInServicePercentage)
            .Sum(x => x.Price * x.Count);

        // The base sums Price times Count over order.OrderItems marked UseInServicePercentage,
        // taken from the order entity rather than the positions argument; for example 40000 plus
        // 20000 at ServicePercentage 10 gives 6000.
        var totalServiceCommission = baseEidBeforeDiscount * order.ServicePercentage / 100;


        // Offending titles are collected so one failure reports every product at once instead of
        // only the first.
        var withoutSourceButReqiredIcpsItems = new List<string>();
        var withoutLabelItem = new List<string>();

        // 2) Build base lines (no VAT yet)
        var drafts = new List<_DraftLine>();

        // Equal product and unit price merge into one group, while the same product sold at two
        // prices yields two lines.
        foreach (var keyGroup in positions.GroupBy(p => new { p.ProductId, UnitPrice = p.Price }))
        {
            var first = keyGroup.First();
            // A group without ICPS is recorded and skipped; the failure is returned after the
            // loop.
            if (string.IsNullOrWhiteSpace(first.Icps))
            {
                withoutSourceButReqiredIcpsItems.Add(first.ProductTitle);
                continue;
            }


            var wholeQuantity = keyGroup.Sum(g => g.Count); // VCR qty разбъет их по строкам
            var unitPrice = keyGroup.Key.UnitPrice;
            // Labelled products become one line per label with quantity 1. The label count must
            // equal the summed item counts cast to int, so a count of 2 with only 1 label fails
            // with that product's title.
            if (first.UseLabel)
            {
                var labels = keyGroup.SelectMany(t => t.Labels).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                if (labels.Count == 0)
                {
                    withoutLabelItem.Add(first.ProductTitle);
                    continue;
                }

                var ordered = keyGroup.Sum(f => (int)f.Count);
                if (labels.Count != ordered)
                {
                    return Result<IEnumerable<VCRPosition>>.CreateFail(
                        Constants.OrderItemsCountDoesntMatchLabelsCount, first.ProductTitle);
                }

                foreach (var label in labels)
                {
                    drafts.Add(new _DraftLine
                    {
                        Name = first.ProductTitle,
                        Barcode = string.IsNullOrWhiteSpace(first.BarCode) ? FillEmptyBarcodeWith : first.BarCode,
                        Icps = first.Icps,
                        PackageCode = first.PackageCode,
                        UnitPrice = unitPrice,
                        QuantityUnits = 1m,
                        CanBeDiscounted = first.CanBeDiscounted,
                        Label = label,
                        ProductId = keyGroup.Key.ProductId,
                        OwnerType = first.OwnerType
                    });
                }
            }
            else
            {
                // Unlabelled groups become a single line with the summed, possibly fractional,
                // quantity.
                drafts.Add(new _DraftLine
                {
                    Name = first.ProductTitle,
                    Barcode = string.IsNullOrWhiteSpace(first.BarCode) ? FillEmptyBarcodeWith : first.BarCode,
                    Icps = first.Icps,
                    PackageCode = first.PackageCode,
                    UnitPrice = unitPrice,
                    QuantityUnits = wholeQuantity,
                    CanBeDiscounted = first.CanBeDiscounted,
                    Label = null,
                    ProductId = keyGroup.Key.ProductId,
                    OwnerType = first.OwnerType
                });
            }
        }


        // ICPS failures are reported before label failures when both occur.
        if (withoutSourceButReqiredIcpsItems.Any())
        {
            return Result<IEnumerable<VCRPosition>>.CreateFail(
                Constants.SomeProductsDontHaveIcpsOrBarCodeOrPackageCode,
                string.Join(",", withoutSourceButReqiredIcpsItems));
        }

        if (withoutLabelItem.Any())
        {
            return Result<IEnumerable<VCRPosition>>.CreateFail(
                Constants.OrderItemLabelEmptyOrNotEnougthException,
                string.Join(",", withoutLabelItem));
        }

        // 4) Optional service lines (config)
        if (totalServiceCommission > 0)
        {
            // A blank service ICPS is recorded but the line is still built; the final check at the
            // end reports it together with any delivery problem.
            if (string.IsNullOrWhiteSpace(serviceIcps))
            {
                withoutSourceButReqiredIcpsItems.Add(serviceTitle);
            }


            // The service commission is a single discountable unit, so the discount below also
            // reduces it.
            drafts.Add(new _DraftLine
            {
                Name = serviceTitle,
                Barcode = serviceBarcode,
                Icps = serviceIcps,
                PackageCode = servicePackageCode,
                UnitPrice = totalServiceCommission,
                QuantityUnits = 1m,
                CanBeDiscounted = true,
                Label = null,
                IsService = true,
                OwnerType = OwnerType.Company
            });
        }


        // 5) Distribute POS discount over EligibleForDiscount lines
        var eligibleBaseBeforeDiscount = drafts.Where(l => l.CanBeDiscounted)
            .Sum(l => l.UnitPrice * l.QuantityUnits);

        // A positive absolute discount wins and is capped at the eligible base. Otherwise the
        // percent applies, so a base of 100000 at 5% gives 5000.
        decimal discountTotal;
        if (order.DiscountAmount > 0m)
        {
            discountTotal = Math.Min(order.DiscountAmount, eligibleBaseBeforeDiscount);
        }
        else
        {
            var discPercentValue = 0m;

            var discPercent = order.DiscountPercent;
            discPercentValue = discPercent;


            discountTotal = Round2(eligibleBaseBeforeDiscount * discPercentValue / 100m);
        }

        // initial pass: proportional share
        var eligibleDraftList = drafts.Where(l => l.CanBeDiscounted).ToList();

        // Each eligible line gets its rounded proportional share and the last line takes what is
        // left, so the shares add up to discountTotal exactly. For 100 over three equal lines that
        // is 33.33, 33.33 and 33.34.
        decimal remainingDiscount = discountTotal;

        // Local functions may be called before their declaration, which is why Round2 already
        // works in the percent branch above.
        decimal Round2(decimal x) => Math.Round(x, 2, MidpointRounding.AwayFromZero);

        decimal Clamp(decimal x, decimal lo, decimal hi) => x < lo ? lo : (x > hi ? hi : x);

        for (int i = 0; i < eligibleDraftList.Count; i++)
        {
            var l = eligibleDraftList[i];
            var lineBase = l.UnitPrice * l.QuantityUnits;
            var share = eligibleBaseBeforeDiscount > 0m
                ? discountTotal * lineBase / eligibleBaseBeforeDiscount
                : 0m;

            var rounded = (i == eligibleDraftList.Count - 1) ? remainingDiscount : Round2(share);
            // A share is clamped to the line's own base, while remainingDiscount is reduced by the
            // unclamped amount.
            l.DiscountTotal = Clamp(rounded, 0m, lineBase);
            remainingDiscount -= rounded;
        }

        // 7) Compute VAT on the DISCOUNTED amount, attached to that position
        var lines = new List<VCRPosition>();
        // Amount stays the undiscounted line total and the discount travels separately, while VAT
        // is worked out on the discounted net.
        foreach (var d in drafts)
        {
            var rawLine = d.UnitPrice * d.QuantityUnits;
            var discount = d.DiscountTotal;
            var net = rawLine - discount;


            var amountMinor = ToMinor(rawLine);

            // Uses the configured percent when VAT is on and positive, 0 when a non-default VCR
            // type is set, and -1 otherwise. VatValue is the percent times 100, so 12 becomes
            // 1200, and -1 means no VAT figures.
            var effectiveVatPct = useVatFlag && vatPercent > 0m
                ? vatPercent
                : (vcrSetting.VCR != default(VCRType) ? 0M : -1M);

            var vatValueMinor = effectiveVatPct == -1M
                ? -1L
                : (long)(effectiveVatPct * 100);


            var calculatedVatValue = -1L;

            // VAT is taken as included in the price: a net of 11200 at 12% gives 11200 × 12 / 112
            // = 1200, sent as 120000.
            if (effectiveVatPct != -1M)
            {
                var vatAmountMajor = Round2(net * effectiveVatPct / (100m + effectiveVatPct));

                calculatedVatValue = ToMinor(vatAmountMajor);
            }

            // Labelled lines always carry Quantity 1000, one unit in thousandths; other lines
            // scale QuantityUnits by 1000, so 2.5 becomes 2500, and the long cast drops anything
            // below a thousandth.
            if (d.Label != null)
            {
                var position = new VCRPosition
                {
                    Amount = amountMinor,
                    Name = d.Name,
                    Icps = d.Icps,
                    Quantity = 1000,
                    Discount = ToMinor(discount),
                    VatValue = vatValueMinor,
                    Barcode = d.Barcode,
                    Label = d.Label,
                    CalculatedVatValue = calculatedVatValue,
                    PackageCode = d.PackageCode,
                    ProductId = d.ProductId,
                    OwnerType = (int)d.OwnerType
                };
                lines.Add(position);
            }
            else
            {
                var position = new VCRPosition
                {
                    Amount = amountMinor,
                    Name = d.Name,
                    Icps = d.Icps,
                    Quantity = (long)(d.QuantityUnits * 1000),
                    Discount = ToMinor(discount),
                    VatValue = vatValueMinor,
                    Barcode = d.Barcode,
                    CalculatedVatValue = calculatedVatValue,
                    PackageCode = d.PackageCode,
                    ProductId = d.ProductId,
                    OwnerType = (int)d.OwnerType
                };
                lines.Add(position);
            }
        }


        // Delivery is appended after discount distribution, so it is never discounted and its VAT
        // is computed on the full delivery price.
        if (deliverPrice > 0)
        {
            if (string.IsNullOrWhiteSpace(deliverIcps))
            {
                withoutSourceButReqiredIcpsItems.Add(deliverTitle);
            }

            var effectiveVatPct = useVatFlag && vatPercent > 0m
                ? vatPercent
                : (vcrSetting.VCR != default(VCRType) ? 0M : -1M);

            var vatValueMinor = effectiveVatPct == -1M
                ? -1L
                : (long)(effectiveVatPct * 100);

            var deliverCalculated = effectiveVatPct == -1M
                ? -1M
                : Round2(deliverPrice * effectiveVatPct / (100m + effectiveVatPct));

            lines.Add(new VCRPosition
            {
                Amount = ToMinor(deliverPrice),
                Name = deliverTitle,
                Icps = deliverIcps,
                Quantity = 1000,
                Barcode = deliverBarcode,
                VatValue = vatValueMinor,
                PackageCode = deliverPackageCode,
                Discount = 0,
                CalculatedVatValue = effectiveVatPct == -1 ? -1 : ToMinor(deliverCalculated),
                OwnerType = (int)OwnerType.Company
            });
        }

        // This second check also catches blank service and delivery ICPS values added after the
        // first check.
        if (withoutSourceButReqiredIcpsItems.Any())
        {
            return Result<IEnumerable<VCRPosition>>.CreateFail(
                Constants.SomeProductsDontHaveIcpsOrBarCodeOrPackageCode,
                string.Join(",", withoutSourceButReqiredIcpsItems));
        }


        return Result<IEnumerable<VCRPosition>>.CreateSuccess(lines);
    }

    // decimal major → long minor (copeck)
    private static long ToMinor(decimal x) =>
        (long)Math.Round(x * 100m, 0, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Resolves or reuses the provider and forwards the report-count request unchanged.
    /// </summary>
    public async Task<Result<ZReportCount>> GetVCRReportCount(ZReportParam zReportParam)
    {
        var service = await GetService(zReportParam.Url);
        var result = await service.GetVCRReportCount(zReportParam);
        return result;
    }


    /// <summary>
    /// Only MerchantId and WorkerName are passed when opening a shift; Number is not used here.
    /// </summary>
    public async Task<VCRResponseMin> OpenZReport(ZReportParam zReportParam)
    {
        var service = await GetService(zReportParam.Url);
        var result = await service.OpenZReport(new OpenShiftParam()
        {
            MerchantId = zReportParam.MerchantId,
            WorkerName = zReportParam.WorkerName
        });

        return result;
    }


    /// <summary>
    /// Closes the shift with the same two fields as opening.
    /// </summary>
    public async Task<Result<CloseZReportResponse>> CloseZReport(ZReportParam zReportParam)
    {
        var service = await GetService(zReportParam.Url);
        var result = await service.CloseZReport(new CloseShiftParam()
        {
            MerchantId = zReportParam.MerchantId,
            WorkerName = zReportParam.WorkerName
        });
        return result;
    }

    /// <summary>
    /// Report lookup additionally passes the report Number.
    /// </summary>
    public async Task<Result<IZReportInfo>> GetZReportInfo(ZReportParam zReportParam)
    {
        var service = await GetService(zReportParam.Url);
        var result = await service.GetZReport(new ZReportInfoParam()
        {
            Number = zReportParam.Number,
            MerchantId = zReportParam.MerchantId,
            WorkerName = zReportParam.WorkerName
        });

        return result;
    }

    /// <summary>
    /// Lazily picks the provider. The first call takes the first active VCRSettings row from the
    /// database, asks the factory for that VCR type and sets the base URI to url. Every later call
    /// returns the same provider, whatever url it is given.
    /// </summary>
    private async ValueTask<IVCRProvider> GetService(string url)
    {
        if (_service == null)
        {
            var settings = await _dbContext.VCRSettings.FirstOrDefaultAsync(t => t.IsActive);
            _service = _vCRFactory.GetVCRService(settings.VCR);
            _service.SetBaseUri(url);
        }

        return _service;
    }
}
