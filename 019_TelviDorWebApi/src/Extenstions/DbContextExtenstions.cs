/*
 * Builds kitchen print data from an order and finds the fiscal recording device for a request.
 * Order items are merged by product, guest and take-away flag and netted to one count. Each merged
 * item then becomes one print line for each printer place of its product. Combo products also have
 * their parts read from the database, expanded for each part's printer places, and regrouped under
 * the combo's title as child lines. GetCountOrTotalAndTitle decides, for plain items and combo
 * parts alike, whether the count, total or price is printed. The device lookup reads the key and
 * ip-address request headers and matches them against the configured devices.
 */
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Extensions;
using Telvidor.Printing.Models;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Extenstions;
using TelviDor.Shared.Responses;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Extenstions
{
    /// <summary>
    /// DbContextExtenstions
    /// </summary>
    [UsedImplicitly]
    public static class DbContextExtenstions
    {
        /// <summary>
        /// Генерация модели для кухонной печати
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static async Task<KitchenPrintModel> GenerateKitchenModel(this TelviDorDbContext dbContext, IOrderKitchenData order)
        {
            // Item lines are built before the header fields are copied. That step also sets
            // GuestIdentity to 1 on the order's take-away items.
            var titleCountModels = await dbContext.GenerateFromOrderItemTitleCountModel(order.OrderItems);

            return new KitchenPrintModel
            {
                Models = titleCountModels,
                Created = order.CreatedAt,
                OrderNumber = order.OrderNumber,
                WorkerMadeOperationName = order.OperatedWokrerName,
                OrderType = order.OrderType.FromOrderTypeToString(order.TableTitle),
                Comment = order.Comment,
                WorkerCreatedOrderName = order.CreatedOrderWorkerName,
                HallTitle = order.HallTitle
            };
        }

        /// <summary>
        /// Генерация сток для кухонной печати
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="orderItems"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<TitleCountModel>> GenerateFromOrderItemTitleCountModel(this TelviDorDbContext dbContext,
            IEnumerable<IOrderItemKitchenData> orderItems)
        {
            var comboItems = new List<IOrderItemKitchenData>();
            var result = new List<TitleCountModel>();

            // Take-away items are all put under guest 1 before grouping, so take-away lines of one
            // product from different guests merge into one group. This writes into the caller's
            // items.
            foreach (var orderItem in orderItems)
            {
                if (orderItem.IsTakeAway)
                    orderItem.GuestIdentity = 1;
            }

            // Grouping nets additions and removals of the same product. For example, +2 and -2 sum
            // to 0 and the group is skipped below, while +3 and -1 give a count of 2.
            foreach (var grouping in orderItems.GroupBy(t => new {
                t.ProductId,
                t.GuestIdentity,
                t.IsTakeAway
            }))
            {
                // The group's first item, cloned, supplies the title, price, comment and print
                // settings. The group's count and total are then written onto it.
                var clonedItem = grouping.First().Clone() as IOrderItemKitchenData;
                var decimalCount = System.Math.Round(grouping.Sum(t => t.Count), 4);
                // The total takes its sign from the count, not the price. Count -1.5 at price 10
                // gives -15, while count 2 at price -10 gives 20.
                var total = System.Math.Abs(decimalCount * clonedItem.Price);

                if (decimalCount != decimal.Zero)
                {
                    clonedItem.Count = decimalCount;
                    clonedItem.Total = decimalCount < decimal.Zero ? total * -1 : total;

                    // A product that is not found is treated as not a combo.
                    var currentProduct = await dbContext.Products.FindAsync(grouping.Key.ProductId);

                    // A combo item is both kept for part expansion and, below, printed as its own
                    // line on the combo product's printer places.
                    if (currentProduct?.IsCombo == true)
                    {
                        comboItems.Add(clonedItem);
                    }

                    // Yields no lines when the product has no printer place with a non-blank
                    // printer name.
                    var printerPlaceItems = await dbContext.Populate(clonedItem);

                    result.AddRange(printerPlaceItems);
                }
            }

            // Combo part lines are appended after all the plain item lines.
            if (comboItems.Any())
            {
                var processedComboItems = await ProcessComboItems(dbContext, comboItems);

                result.AddRange(AggregateComboItems(processedComboItems));
            }

            return result;
        }

        /// <summary>
        /// For each combo order line, reads the combo's parts and scales each part by the ordered
        /// combo count. For an order count of 2, a part with count 3 and price 10 gets Count 6 and
        /// Total 60. One PreparingComboItem is made for each part and each named printer place of
        /// that part. Unlike Populate, duplicate printer names are not removed here.
        /// </summary>
        private static async Task<IEnumerable<PreparingComboItem>> ProcessComboItems(TelviDorDbContext dbContext,
            List<IOrderItemKitchenData> comboItems)
        {
            var preparingComboItems = new List<PreparingComboItem>();

            foreach (var orderComboItem in comboItems)
            {
                var decimalCount = orderComboItem.Count;

                var productComboItems = await dbContext.ProductComboItems
                    .AsNoTracking()
                    .Where(t => t.ProductId == orderComboItem.ProductId).Select(t => new
                    {
                        orderComboItem.IsTakeAway,
                        Total = t.ComboItem.Price * t.Count * decimalCount,
                        Count = orderComboItem.Count * t.Count,
                        t.ComboItem.Price,
                        PrintType = t.ComboItem.PrintProductPropertyItem,
                        t.ComboItem.Title,
                        PrinterPlaces = t.ComboItem.ProductPrinterPlaces.Select(z => z.PrinterPlace.PrinterName).Where(name => !string.IsNullOrWhiteSpace(name)),
                        ParentTitle = orderComboItem.ProductTitle
                    }).ToListAsync();

                foreach (var productComboItem in productComboItems)
                {
                    foreach (var printerPlace in productComboItem.PrinterPlaces)
                    {
                        // The part's own print setting, total and price are read, so each part of
                        // one combo is printed in its own way.
                        var (countOrTotal, comboProductItem) = GetCountOrTotalAndTitle(productComboItem.Count,
                            productComboItem.PrintType, productComboItem.Total, productComboItem.Price, productComboItem.Title);

                        // The combo order line's comment, not the part's, is appended to every
                        // part title.
                        comboProductItem = string.IsNullOrWhiteSpace(orderComboItem.Comment)
                            ? comboProductItem
                            : comboProductItem + " (" + orderComboItem.Comment + ")";

                        // The combo's own ordered count is kept alongside the part's value so the
                        // aggregated combo header can print it.
                        preparingComboItems.Add(new PreparingComboItem(productComboItem.ParentTitle,
                            comboProductItem,
                            countOrTotal,
                            orderComboItem.Count,
                            printerPlace,
                            orderComboItem.IsTakeAway,
                            orderComboItem.GuestIdentity));
                    }
                }
            }

            return preparingComboItems;
        }

        /// <summary>
        /// By default the count is printed. Total or Price replace it with the given value.
        /// ProductTitleAndPrice keeps the count but adds the whole-number price to the title.
        /// For example, a price of -149.6 prints as "Title(150)". Math.Round uses banker's
        /// rounding here, so 2.5 becomes 2.
        /// </summary>
        private static (decimal countOrTotal, string comboProductItem) GetCountOrTotalAndTitle(decimal comboCount,
            PrintProductPropertyItem printType, decimal total, decimal price, string comboProductItem)
        {
            var countOrTotal = comboCount;

            switch (printType)
            {
                case PrintProductPropertyItem.Total:
                    countOrTotal = total;
                    break;
                case PrintProductPropertyItem.Price:
                    countOrTotal = price;
                    break;
                case PrintProductPropertyItem.ProductTitleAndPrice:
                    comboProductItem = string.Format("{0}({1})", comboProductItem, System.Math.Round(System.Math.Abs(price)));
                    break;
            }

            return (countOrTotal, comboProductItem);
        }

        /// <summary>
        /// Метод преобразования количества комбо-блюд в печатаемые модели TitleCountItem
        /// </summary>
        /// <param name="preparingComboItems"></param>
        /// <returns></returns>
        private static IEnumerable<TitleCountModel> AggregateComboItems(IEnumerable<PreparingComboItem> preparingComboItems)
        {
            // Parts are grouped by printer, combo title, guest and take-away flag, so each printer
            // gets one combo header with its own parts as children.
            return preparingComboItems.GroupBy(t => new { t.PrinterName, t.ParentTitle, t.GuestIdentity, t.IsTakeAway })
                .Select(
                    grouping =>
                    {
                        var parentTitle = grouping.Key.ParentTitle;
                        var printerName = grouping.Key.PrinterName;
                        var guestIdentity = grouping.Key.GuestIdentity;
                        var isTakeAway = grouping.Key.IsTakeAway;

                        var childItems = grouping.Select(t => new TitleCountModel(t.ComboItemTitle, t.CountOrTotal, printerName, isTakeAway, guestIdentity));
                        // The header count is the ordered combo count of the group's first entry.
                        var countOrTotal = grouping.First().ParentComboItemCount;
                        return new TitleCountModel(parentTitle, countOrTotal, printerName, isTakeAway, guestIdentity, isCombo: true, childItems: childItems);
                    });
        }

        /// <summary>
        /// Returns one line for each distinct non-blank printer name assigned to the product, and
        /// none when there is no such name. Every line is built the same way through
        /// GetCountOrTotalAndTitle, with the item's comment appended in parentheses.
        /// </summary>
        private static async Task<IEnumerable<TitleCountModel>> Populate(this TelviDorDbContext dbContext, IOrderItemKitchenData oItem)
        {
            var names = await dbContext.ProductPrinterPlaces.AsNoTracking().Where(x => x.ProductId == oItem.ProductId).Select(x => x.PrinterPlace.PrinterName).Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct().ToListAsync();

            return names
                .Select(
                    printerPlace =>
                    {
                        var (countOrTotal, productItem) = GetCountOrTotalAndTitle(oItem.Count, oItem.ProductPropertyItem, oItem.Total, oItem.Price, oItem.ProductTitle);

                        productItem = string.IsNullOrWhiteSpace(oItem.Comment)
                            ? productItem
                            : productItem + " (" + oItem.Comment + ")";

                        return new TitleCountModel(productItem, countOrTotal, printerPlace, oItem.IsTakeAway,
                            oItem.GuestIdentity);
                    });
        }

        /// <summary>
        /// Попытка идентификации ВКР-модуля на текущей АРМ по IP-Адресу и ключу
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public static async Task<Result<VCRDevice>> GetVCRDeviceByIPAndToken(this TelviDorDbContext dbContext,
            HttpContext httpContext)
        {
            // Empty strings stand for a missing header. FirstOrDefault can also give null, which
            // the blank check below treats the same way.
            var token = string.Empty;
            var ipAddress = string.Empty;

            if (httpContext.Request.Headers.TryGetValue("key", out var tokenValues))
            {
                token = tokenValues.FirstOrDefault();
            }

            if (httpContext.Request.Headers.TryGetValue("ip-address", out var ipAddressValues))
            {
                ipAddress = ipAddressValues.FirstOrDefault();
            }

            // The configuration check runs first, so an installation without any device gets its
            // own failure whatever headers were sent.
            var anyVcrConfigured = await dbContext.AnyVCRConfigured();

            if (!anyVcrConfigured)
            {
                return Result<VCRDevice>.CreateFail(Constants.FiskalModuleIsNofConfigured, null);
            }

            // When either header is missing or blank, the failure carries the IP address, which
            // may be empty, as its data.
            if (string.IsNullOrWhiteSpace(ipAddress) || string.IsNullOrWhiteSpace(token))
            {
                return Result<VCRDevice>.CreateFail(Constants.VCRTokenOrIpAddressDoesntExist, ipAddress);
            }

            // The token must match and the URL must be non-blank. The IP address must also match
            // unless the device is flagged to be identified by token alone. If several devices
            // qualify, the first one returned is used.
            var fiscalModule = await dbContext.VCRDevices.Where(x => x.Token == token)
                .Where(x => !string.IsNullOrWhiteSpace(x.Url)).Where(x => x.IdentifyOnlyByToken || x.IpAddress == ipAddress)
                .FirstOrDefaultAsync();

            // No matching device fails with the same message as missing headers.
            if (fiscalModule == null || string.IsNullOrWhiteSpace(fiscalModule.Url))
            {
                return Result<VCRDevice>.CreateFail(Constants.VCRTokenOrIpAddressDoesntExist, ipAddress);
            }

            return Result<VCRDevice>.CreateSuccess(fiscalModule);
        }
    }
}
