/*
 * Builds one overall sales report for the date range and optional order type held in a report
 * scope. The scope is resolved once and passed to each helper, and each helper returns one figure
 * or list that this method combines. Payments are loaded into memory, adjusted for change given
 * back to customers and grouped by payment method. Item, VAT and discount totals are summed in the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Mapster;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        public async Task<ReportOverall> GenerateOverallReport(ReportOverallQuery query)
        {
            var scope = await GetReportScope(query);


            // Orders are filtered by creation date, and this query feeds the VAT, discount and
            // per-type totals below.
            var ordersQuery = BuildOrdersQuery(scope, true, FilterByCreatedDate);
            var itemsQuery = BuildOrderItemsQuery(scope);


            // The projection carries the order's Change on each payment row, so CalculateChanges
            // works on the in-memory list without another query.
            var payments = await BuildOrderPaymentsQuery(scope).Select(p => new OrderPaymentMin()
            {
                Change = p.Order.Change,
                PaymentAmount = p.PaymentAmount,
                PaymentType = p.PaymentMethod.Type,
                PaymentMethodId = p.PaymentMethodId,
                PaymentTitle = p.PaymentMethod.Title,
                OrderId = p.OrderId
            }).ToListAsync();

            var changeData = CalculateChanges(payments);

            // Order payments are grouped with the change data. Debt payments are grouped further
            // down with an empty dictionary, so no change is taken off them.
            var orderPayments = GroupPayments(payments, changeData).ToList();
            var servicePercentageTotal = await CalculateServicePercentage(scope);
            var (prePayments, prepaymentsReturn) = await GetPrePayments(scope);
            var (ordersCount, totalCanceledAmount, canceledItemTotalAmount) = await GetOrderStats(scope);

            var selfPriceProductsTotal = await itemsQuery.SumAsync(t => t.SelfPrice * t.Count);
            var orderItemsTotal = await itemsQuery.SumAsync(t => t.Price * t.Count);
            var debtPayments = await GetDebtPayments(scope);
            var returnPayments = await GetReturnOrderPayments(scope);


            // Example: grouped payments 1000, debt payments 200, prepayments 300 and prepayment
            // returns 100 give 1400. Return payments of 50 then leave 1350, which becomes
            // TotalPaymentsAmount.
            var paymentsSum = orderPayments.Sum(t => t.Amount) + debtPayments.Sum(t => t.PaymentAmount) +
                              prePayments.Sum(t => t.Amount) - prepaymentsReturn.Sum(t => t.Amount);
            var totalDebt = paymentsSum - returnPayments.Sum(t => t.Amount);
            // Return payments join the prepayment returns list only after both sums are taken,
            // because adding them earlier would subtract them twice.
            prepaymentsReturn.AddRange(returnPayments);

            // TotalDebt comes from GetDebtAmount, not from the sums above. OpenedOrdersAmount
            // covers unclosed orders of the chosen type with no date filter, where unclosed means
            // Closed equals DateTime.MinValue. Per-type totals add service item cost only for open
            // orders.
            return new ReportOverall
            {
                Products = await GetTop5SoldProducts(scope),
                CanceledOrdersOrOrderItemsAmount = canceledItemTotalAmount + totalCanceledAmount,
                ServicePercentageTotal = servicePercentageTotal,
                FromDate = scope.From,
                ToDate = scope.To,
                OrdersCount = ordersCount,
                TotalDebt = await GetDebtAmount(scope),
                OrderPayments = orderPayments,
                SelfPriceProductsTotal = selfPriceProductsTotal,
                OrderItemsTotal = orderItemsTotal,
                PrePaymentsReturn = prepaymentsReturn,
                PrePayments = prePayments,
                DebtPayments = GroupPayments(debtPayments, new Dictionary<int, decimal>()).ToList(),
                TotalSefPrice = selfPriceProductsTotal,
                Transactions = await GetTransactions(scope),
                AverageBill = await GetAverageBill(scope),
                DeliveryPriceAmount = await GetDeliveryPriceAmount(scope),
                TotalPaymentsAmount = totalDebt,
                VatTotal = await ordersQuery.SumAsync(t => t.VATTotal),
                OpenedOrdersAmount = await _dbContext.Orders
                    .AsNoTracking()
                    .WhereIf(scope.OrderType != null, t => t.OrderType == scope.OrderType.Value)
                    .Where(t => t.Closed == DateTime.MinValue)
                    .SumAsync(t => t.Total + t.ServiceItemCost),
                LastShifts = await GetLastShiftData(scope),
                OrdersType = await ordersQuery.OrderBy(t => t.OrderType)
                    .GroupBy(t => t.OrderType)
                    .Select(g => new ReportOverallOrdersTypeAndAmountDto(g.Key,
                        g.Sum(t => t.Total + (t.Closed == DateTime.MinValue ? t.ServiceItemCost : 0)), g.Count()))
                    .ToListAsync(),
                TotalDiscount = await ordersQuery.SumAsync(t => t.TotalDiscount),
                TotalLoyaltyDiscount = await ordersQuery.SumAsync(t => t.LoyaltyDiscount)
            };
        }
    }
}
