/*
 * Handles a payment notice for an order linked to an external record found by its string id. It
 * loads that record and its order, then builds a response from both plus a print setting. Unless
 * the order already waits for settlement, it marks the order as waiting, stores the transaction
 * data and makes the outcome inside one database transaction.
 */
using System;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Mapster;
using System.Linq;
using TelviDor.Domain.Entities.Common;

namespace Telvidor.Application.Services
{
    public class QuavonoOrderService : IQuavonoOrderService
	{
        private readonly TelviDorDbContext _dbContext;
	   
        private readonly IOrderOutcomeService _orderOutcomeService;

        public QuavonoOrderService(
            TelviDorDbContext dbContext,
            IOrderOutcomeService orderOutcomeService)
        {
            _dbContext = dbContext;
            _orderOutcomeService = orderOutcomeService;
        }

        /// <summary>
        /// در صورتی که پرداخت رحمت تایید شده باشد به صورت خودکار پرداخت رحمت تایید می شود
        /// </summary>
        public async Task<Result<QuavonoOrderPayedResponse>> OrderPayed(string guidId, string transaction, DateTime transactionTime)
        {
            // If no record matches guidId, the method fails before any order is read or changed.
            var quavonoOrder = await _dbContext.QuavonoOrders.FirstOrDefaultAsync(x => x.EvnovikOrderId == guidId);
            if (quavonoOrder == null)
            {
                return Result<QuavonoOrderPayedResponse>.CreateFail($"Telvidor OrderId {guidId} not found while payed quavono Order");
            }

            var order = await _dbContext.Orders.FirstOrDefaultAsync(x => x.Id == quavonoOrder.OrderId);

            QuavonoOrderPayedResponse response = new QuavonoOrderPayedResponse()
            {
                OrderType = order.OrderType,
                OrderId = order.Id,
                OrderNumber = order.OrderNumber,
                EvnovikOrderId = quavonoOrder.EvnovikOrderId,
                PrintOrder = await _dbContext.ApplicationSetting.Select(t => t.PrintSuccessfulQuavonoPaymentReceipt).FirstOrDefaultAsync()
            };
            // The flag is read before it is set at the end of first processing. So the first
            // notice returns Handled false, and a repeat notice returns Handled true.
            if (quavonoOrder.Handled)
            {
                response.Handled = true;
            }

            // A repeat notice returns here, so the transaction and time stored by the first notice
            // are kept and the outcome is not made twice.
            if (order.ExternalPaymentStatus == ExternalPaymentStatus.WaitingForSettlement)
            {
                return Result<QuavonoOrderPayedResponse>.CreateSuccess(response);
            }
            order.ExternalPaymentStatus = ExternalPaymentStatus.WaitingForSettlement;
            quavonoOrder.Transaction = transaction;
            quavonoOrder.PermormTime = transactionTime;
            quavonoOrder.Handled = true;
            // Changes are saved and the outcome is made in one database transaction, so if making
            // the outcome throws, the status change is rolled back and a retried notice makes it.
            using (var dbTransaction = await _dbContext.Database.BeginTransactionAsync())
            {
                await _dbContext.SaveChangesAsync();

                await _orderOutcomeService.MakeOutcomeByOrderId(order.Id);

                // If CommitAsync is not reached, disposing the transaction at the end of the using
                // block rolls back the saved changes.
                await dbTransaction.CommitAsync();
            }


            return Result<QuavonoOrderPayedResponse>.CreateSuccess(response);
        }      
    }
}
