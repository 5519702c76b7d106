using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Npgsql;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Evnovik.Integration;
using Dapper;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService : IShiftQueryService
    {
        private async Task FetchTotalIncomesAndOutcomesIfNeedAsync(WorkerShiftDto workerShiftDto)
        {
            // Summing happens in the database per transaction type, so only one row per type is
            // returned.
            var transactionDict = await BuildShiftTransactionQuery(workerShiftDto.Id, workerShiftDto.IsMigrated)
                    .GroupBy(t => t.TransactionType)
                    .Select(t => new { Key = t.Key, Amount = t.Sum(f => f.Amount) })
                    .ToListAsync();

            // A type can count toward both incomes and collection if it appears in both sets; no
            // type in the list means a total of zero.
            workerShiftDto.TotalIncomes = transactionDict
                    .Where(t => AccountTransaction.IncomeTransactionsWorkerShift.Contains(t.Key))
                    .Sum(f => f.Amount);


            workerShiftDto.TotalOutcomes = transactionDict
                .Where(t => AccountTransaction.OutcomeTransactionsWorkerShift.Contains(t.Key))
                .Sum(f => f.Amount);

            workerShiftDto.TotalCollection = transactionDict
                .Where(t => t.Key == PaymentTransactionType.OrderPayment)
                .Sum(f => f.Amount);
        }

        private async Task<List<PaymentAmountAndType>> FetchAdditionalPaymentDataAsync(ShiftPaymentRoot paymentRoot)
        {

            // PaymentType.Cash and the empty title are placeholders that the loop below always
            // overwrites; methods missing from the database throw first. For example, payments of
            // 10 and 5 with method 3 become one entry with total 15.
            var payments = paymentRoot.AllPayments
                                    .GroupBy(t => t.PaymentMethodId)
                                    .Select(t => new PaymentAmountAndType(PaymentType.Cash, "", t.Key, t.Sum(z => z.Total)))
                                    .ToList();

            // This is a deferred query over payments and is only evaluated when the database
            // filter below is translated.
            var paymentMethodsId = payments.Select(t => t.PaymentMethodId);

            var paymentMethodsDict = await _dbContext.PaymentMethods
                .Where(t => paymentMethodsId.Contains(t.Id))
                .Select(t => new {t.Id, t.Title, t.Type})
                .ToDictionaryAsync(t => t.Id, t => new { t.Title, t.Type });

            foreach (var payment in payments)
            {
                // Any payment method id not found in the database stops the whole calculation.
                if (paymentMethodsDict.TryGetValue(payment.PaymentMethodId, out var paymentMethod) == false)
                {
                    throw new ArgumentException($"Payment method with id {payment.PaymentMethodId} doesnt exit in db");
                }

                payment.PaymentType = paymentMethod.Type;
                payment.PaymentMethodTitle = paymentMethod.Title;
                
            }

            return payments;
        }

#if false // another version (per-order correction sums of another program); ShiftQueryService.CorrectionTransactions.cs LoadWorkerShiftTransactions reads the corrections
        private async Task FetchCorrectionTransactionsIfNeedAsync(WorkerShiftDto workerShiftDto)
        {
            var ordersIdList = workerShiftDto.Orders.ToArray();
            var IfNoOrdersWithsProvided = ordersIdList.Length == 0;

            // With no orders given, every transaction in the shift that has an OrderId is grouped.
            var correctionTransactionTask = _dbContext.AccountTransactions
                .Where(t => t.WorkerShiftId == workerShiftDto.Id)
                .Where(t => t.OrderId != null && (IfNoOrdersWithsProvided || ordersIdList.Contains(t.OrderId.Value)))
                .GroupBy(t => t.OrderId!.Value)
                .Select(t => new WorkerShiftCorrectionTransactions
                {
                    Incomes = PaymentTypeParser.GetCorrectionIncomeAmountSum(t.ToList()),
                    Outcomes = PaymentTypeParser.GetCorrectionOutcomeAmountSum(t.ToList()),
                    OrderId = t.Key
                })
                .ToListAsync();
            await correctionTransactionTask;

            var correctionPaymentTask = _dbContext.AccountTransactions
                    .Where(t => t.WorkerShiftId == workerShiftDto.Id)
                    .Where(t => t.TransactionType == PaymentTransactionType.CorrectionPayment)
                    .Where(t => IfNoOrdersWithsProvided || t.OrderId != null && ordersIdList.Contains(t.OrderId.Value))
                    .Select(t => new
                    {
                        Title = t.PaymentMethod!.Title,
                        t.Amount
                    })
                    .GroupBy(t => t.Title)
                    .Select(t => new PaymentMethodTitleAmountTransactions
                    {
                        Amount = t.Sum(z => z.Amount),
                        PaymentMethodTitle = t.Key
                    })
                    .ToListAsync();

            // The first query completes before the second starts, so only one operation runs on
            // _dbContext at a time.
            await Task.WhenAll(correctionTransactionTask, correctionPaymentTask);

            // ToDictionary throws on a duplicate key; OrderId is unique here because it is the
            // grouping key.
            var correctionTransactionDict = correctionTransactionTask.Result.ToDictionary(t => t.OrderId);


            // Orders with no correction transactions keep their current correction amounts and
            // flag.
            foreach (var order in workerShiftDto.OrdersWithType)
            {
                if (correctionTransactionDict.TryGetValue(order.Id, out var value))
                {
                    order.CorrectionIncomeAmount = value.Incomes;
                    order.CorrectionOutcomeAmount = value.Outcomes;
                    order.TransactionCorrectionOccured = true;
                }
            }

            workerShiftDto.PaymentAmountForCorrection = correctionPaymentTask.Result;

        }
#endif
    }


}
