/*
 * Builds one order-detail report object for a single order id by pulling from a worker service, a
 * digital menu service, a payment method service and the order repository. The header fields and
 * lists of sold products and prepayments are copied or mapped first. The order's return record
 * then decides whether the payment and balance fields are cleared or filled. Customer name,
 * per-order products and order items are added last.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using TelviDor.Application;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models;
using TelviDor.Shared.Models.ReportModels;
using TelviDor.WebApi.Controllers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// NonAction keeps ASP.NET Core from routing requests to this method, so it is only
        /// reachable by calls from code.
        /// </summary>
        [NonAction]
        public async Task<ReportOrderDetailDto> GetOrderDetailReportById(int orderId)
        {
            var orderDetails = new ReportOrderDetailDto();
            var result = await WorkerService.GetOrderDetailReportInfoByOrderId(orderId);
            orderDetails.Worker = result.Worker;
            orderDetails.Status = result.Status;
            orderDetails.OrderDate = result.OrderDate;
            orderDetails.CommissionWorkerDate = result.CommissionWorkerDate;
            orderDetails.MealTime = result.MealTime;
            orderDetails.MealDate = result.MealDate;
            orderDetails.ReturnReson = result.ReturnReason;
            orderDetails.TotalPrice = result.TotalPrice;
            // Each pre-order line becomes one report row, with its title as the product name and
            // its count as the quantity.
            orderDetails.ProductsSoldInOrder = DigitalMenuService.GetPreOrderAsync(orderId).Result.Select(p => new ReportProductsSoldInOrderDto()
            {
                ProductName = p.ProductTitle,
                Quantity = p.Count,
                TotalPrice = p.TotalPrice
            }).ToList();
         
            orderDetails.PrePayment = (await PaymentMethodService.GetTotalPriceOfOrderPrePayment(orderId)).Select(p => new ReportPrePaymentDetailDto
            {
                Count = p.Count,
                TotalPrice = p.TotalPrice,
                PaymentReason = p.PaymentType,
            }).ToList();
            var paymentAmounts = await ApplicationMainRepository.OrderRepository.GetPaymentsAmountsListByOrderId(orderId);
            // PaymentAmount and PaymentMethodsUsed come from the same list in the same order, so
            // index i in both refers to one payment; two payments of 30 and 20 give amounts [30,
            // 20] and their two matching types.
            orderDetails.PaymentAmount = paymentAmounts.Select(p => p.TotalPaid).ToList();
          
            orderDetails.PaymentMethodsUsed = paymentAmounts.Select(p => p.PaymentType).ToList();
            var returnedOrder = await ApplicationMainRepository.OrderRepository.GetOrderReturn(orderId);
            orderDetails.OrderReturnInfo = returnedOrder;
            // For a returned order, the first entry of ReturnReasons replaces the reason copied
            // earlier; otherwise the reason becomes null.
            orderDetails.ReturnReson = returnedOrder.IsReturn
                ? returnedOrder.ReturnReasons.ToList().FirstOrDefault()
                :  null;
            // For a return, the payment lists and balances are cleared and the charged balance
            // reads "0".
            if (returnedOrder.IsReturn == true)
            {
                orderDetails.PrePayment = null;
                orderDetails.PaymentMethodsUsed = null;
                orderDetails.CustomerAccountChargedAmount = null;
                orderDetails.CustomerBalanceCharged = "0";
                orderDetails.CustomerBalanceCharged = "0";
                orderDetails.CurrentCustomerBalance = null; 
                orderDetails.PaymentAmount = null;
            }
            else
            {
               
               
                // Charged amounts are only converted to strings when the order is not a return.
                orderDetails.CustomerBalanceCharged = (returnedOrder.CustomerBalanceCharged).ToString();
                orderDetails.CustomerAccountChargedAmount = returnedOrder.CustomerAccountChargedAmount.ToString();

            }
            
            orderDetails.CustomerName = result.CustomerName;
            orderDetails.ProductPerOrderItems = await WorkerService.GetProductPerOrder(orderId);

            orderDetails.OrderItem = await WorkerService.GetOrderItemByOrderId(orderId);


            return orderDetails;


        }
    }
}
