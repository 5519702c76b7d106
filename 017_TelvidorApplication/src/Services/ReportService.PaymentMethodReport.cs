/*
 * Builds a per-payment-method income report for a date range from three sources: payments on
 * orders closed in the range, debt repayments created in it, and paid prepayments of preorders
 * that were not canceled. Change handed back on those orders is taken off a cash row. Each source
 * is loaded into memory, and the combined rows are then grouped and summed.
 */
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        /// <summary>
        /// Both ends of the From–To range are inclusive. The result is a lazy in-memory sequence
        /// with one row for each distinct method id, title and type.
        /// </summary>
        public async Task<IEnumerable<ReportByPaymentMethod>> GenerateByPaymentMethod(ReportPaymentTypeQuery reportPaymentTypeQuery)
        {
            // Gives one row per individual payment, not per method, so the change adjustment below
            // touches a single payment row.
            var payed = await _dbContext.OrderPayments
                .OnlyPayed()
                .Where(t =>
                    t.Order.Closed >= reportPaymentTypeQuery.From &&
                    t.Order.Closed <= reportPaymentTypeQuery.To)
                .Select(t => new ReportByPaymentMethod(
                    t.PaymentMethodId,
                    t.PaymentMethod.Title,
                    t.PaymentMethod.Type,
                    t.PaymentAmount))
                .ToListAsync();

            // Debt repayments are dated by their own creation time, not by when the order closed.
            var debt = await _dbContext.PayedOrderDebts
                .Where(t => t.Created >= reportPaymentTypeQuery.From)
                .Where(t => t.Created <= reportPaymentTypeQuery.To)
                .Where(t => !t.OrderDebt.Order.IsCanceled)
                .Select(t => new ReportByPaymentMethod(
                    t.PaymentMethodId,
                    t.PaymentMethod.Title,
                    t.PaymentMethod.Type,
                    t.Amount))
                .ToListAsync();

            var preOrder = await _dbContext.PrePayments
                .Where(t => t.CreatedAt >= reportPaymentTypeQuery.From)
                .Where(t => t.CreatedAt <= reportPaymentTypeQuery.To)
                .Where(t => t.PreOrder.State != PreOrderState.Canceled)
                .Where(t => t.State == PrePaymentState.Payed)
                .Select(t => new ReportByPaymentMethod(
                    t.PaymentMethodId,
                    t.PaymentMethod.Title,
                    t.PaymentMethod.Type,
                    t.PaymentAmount))
                .ToListAsync();

            // The total change on paid orders closed in the range, using the same filters as the
            // payments query.
            var change =
                await _dbContext.Orders
                    .OnlyPayed()
                    .Where(t =>
                        t.Closed >= reportPaymentTypeQuery.From &&
                        t.Closed <= reportPaymentTypeQuery.To)
                    .SumAsync(t => t.Change);
            // Only the first cash row is adjusted. For example, cash rows of 500 and 200 with
            // change 30 become 470 and 200, so the grouped cash total is 670.
            var cachPayment = payed.FirstOrDefault(t => t.PaymentType == PaymentType.Cash);

            // Change with no cash payment to subtract it from is treated as invalid input.
            if (cachPayment == null && change > 0)
                throw new ArgumentException($"Can not find cash payment and changes more than 0 {change}");

            if (cachPayment != null)
                cachPayment.Amount -= change;

            // Rows from all three sources for the same method merge into one sum.
            return payed.Concat(debt).Concat(preOrder)
                .GroupBy(t => new {
                    t.PaymentMethodId,
                    t.PaymentTitle,
                    t.PaymentType
                })
                .Select(t => new ReportByPaymentMethod(
                    t.Key.PaymentMethodId,
                    t.Key.PaymentTitle,
                    t.Key.PaymentType,
                    t.Sum(s => s.Amount)));
        }
    }
}
