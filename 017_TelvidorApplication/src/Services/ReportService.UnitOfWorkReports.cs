/*
 * Builds two order reports, each inside its own short-lived UnitOfWork: a paged order list with
 * the page's payments and detail lines, and per-payment-type totals broken down by payment state.
 * Both first filter orders by a date window, then use the matching order ids to pull the related
 * payment rows. The paged list treats its date bounds as exclusive, while the payment-type report
 * treats them as inclusive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using TelviDor.Infrastructure;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        public async Task<OrderPagination> GetReportOrderListPaging(ReportOrderPagedRequestModel reportOrderListPaging)
        {
            var orders = new OrderPagination();

            using (var unitOfWork = new UnitOfWork())
            {
                var ordQry = unitOfWork.OrderRepository.GetAll();

                // Both bounds are exclusive, so an order stamped exactly at OrderDateFrom or
                // OrderDateTo is left out.
                ordQry = ordQry.Where(p => p.OrderTime < reportOrderListPaging.OrderDateTo && p.OrderTime > reportOrderListPaging.OrderDateFrom);
                if (reportOrderListPaging.OrderTypeId != null)
                {
                    ordQry = ordQry.Where(p => p.OrderTypeId == reportOrderListPaging.OrderTypeId);
                }
                if (reportOrderListPaging.PaymentTypeId != null)
                {
                    var ordpaymentQry = unitOfWork.OrderPaymentRepository.GetAll();
                    var filteredOrdPayment =
                        ordpaymentQry.Where(p => p.PaymentTypeId == reportOrderListPaging.PaymentTypeId)
                            .Select(p => p.OrderId);
                    // filteredOrdPayment stays an unexecuted query, so this filter is composed
                    // into the order query rather than loading payment ids first.
                    ordQry = ordQry.Where(p => filteredOrdPayment.Contains(p.Id));
                }

                // TotalCount is the sum of TotalAmount over every filtered order, not a row count.
                // It is taken before paging, and the amounts are loaded and summed in memory.
                orders.TotalCount = (await ordQry.Select(p => p.TotalAmount).ToListAsync()).Sum();
                ordQry = ordQry.OrderByDescending(p => p.Id);
                // PageNumber is 1-based, so page 3 with PageSize 20 skips 40 rows and takes 20.
                // The descending Id order set just above makes the pages stable.
                ordQry = ordQry.Skip((reportOrderListPaging.PageNumber - 1) * reportOrderListPaging.PageSize)
                    .Take(reportOrderListPaging.PageSize);

                orders.Orders = await ordQry.ToListAsync();
                // filteredOrder holds only the current page's ids, so the payments and details
                // below belong to that page alone.
                var filteredOrder = orders.Orders.Select(p => p.Id);
                orders.Payments = await unitOfWork.OrderPaymentRepository.GetAll()
                    .Where(p => filteredOrder.Contains(p.OrderId)).ToListAsync();
                orders.OrderDetails =
                    await unitOfWork.OrderDetailRepository.GetAll()
                        .Where(p => filteredOrder.Contains(p.OrderId))
                        .ToListAsync();
            }

            return orders;
        }

        public async Task<IEnumerable<ReportByPaymentMethod>> GetReportByPaymentType(
            ReportPaymentTypeQuery reportPaymentTypeQuery)
        {

             List<ReportByPaymentMethod> reportPayments = new List<ReportByPaymentMethod>();
            using (var unit = new UnitOfWork())
            {
                var orders =
                    await unit.OrderRepository.GetAll()
                        .Where(p => p.OrderTime <= reportPaymentTypeQuery.OrderDateTo && p.OrderTime >= reportPaymentTypeQuery.OrderDateFrom)
                        .ToListAsync();
               
                var filteredOrder = orders.Select(p => p.Id);

                var allPayments = await unit.OrderPaymentRepository.GetAll().Where(p => filteredOrder.Contains(p.OrderId))
                    .ToListAsync();

                // The PaymentTypeId filter narrows only the rows used for the per-state breakdown
                // below.
                var payments = reportPaymentTypeQuery.PaymentTypeId != null
                    ? allPayments.Where(p => p.PaymentTypeId == reportPaymentTypeQuery.PaymentTypeId).ToList()
                    : allPayments;

                // Totals are grouped over all payments of the date-window orders and ignore the
                // PaymentTypeId filter. As a result, every payment type present gets a report
                // entry. When a filter is set, the other types keep their TotalPrice but get an
                // empty OrderPays list.
                var paymentData =
                    await unit.OrderPaymentRepository.GetAll()
                        .Where(p => filteredOrder.Contains(p.OrderId))
                        .GroupBy(p => p.PaymentTypeId)
                        .Select(g => new
                        {
                            PaymentTypeName = g.Key,
                            Amount = (decimal?)g.Sum(p => p.Amount)
                        }).ToListAsync();
                foreach (var pay in paymentData)
                {
                    var rep = new ReportByPaymentMethod();
                    // Runs one lookup per payment type to get its display text. The result is null
                    // when no row has that id.
                    var pament = await unit.OrderPaymentService.GetAll()
                        .Where(p => p.Id == pay.PaymentTypeName)
                        .Select(p => p.DisplayText)
                        .FirstOrDefaultAsync();

                    // Sums this type's filtered payments per OrderPaymentStateId, giving one
                    // OrderPayment per state.
                    rep.OrderPays =
                        payments.Where(p => p.PaymentTypeId == pay.PaymentTypeName).GroupBy(p => p.OrderPaymentStateId)
                            .Select(g => new OrderPayment
                            {
                                State = g.Key,
                                Amount = g.Sum(p => p.Amount)
                            }).ToList();
                    rep.PaymentType = pament;
                    rep.TotalPrice = pay.Amount;
                    reportPayments.Add(rep);
                    
                    
                }

            }
            return reportPayments;
        }
    }
}
