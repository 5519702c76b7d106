/*
 * Builds one paged payments report out of four payment sources: order payments, paid order debts,
 * prepayments and worker personal orders. Each source is projected to the same anonymous shape so
 * the four queries can be unioned into one query, filtered from the request, and mapped to
 * PaymentDataDtoV2. The filtered query is then run several times: once for the ids of orders it
 * covers, then for the current page, then for the sums and the count. Worker names and table
 * titles are filled in afterwards, one lookup per row on the page.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ReportService
    {
        /// <summary>
        /// Returns one page of rows in CurrentPage and PageSize terms, plus totals for the whole
        /// filtered set. Order change is subtracted from both the order sum and the grand total.
        /// </summary>
        public async Task<PaymentsPagination> GenerateReportByPayments(ReportByPaymentsQuery reportByPaymentsQuery)
        {
            // Only paid order payments whose order has a Closed value other than DateTime.MinValue
            // are taken, and the order's close time stands in as the payment time. Missing closing
            // workers become 0 and missing shifts become -1, so both columns stay non-nullable
            // across the union.
            var orderPaymentQProjection = _dbContext.OrderPayments.OnlyPayed().Where(t => t.Order.Closed != DateTime.MinValue)
                .Select(t => new
                {
                    Id = t.Id,
                    ClosedAt = t.Order.Closed,
                    PaymentMethodId = t.PaymentMethodId,
                    PaymentMethodTitle = t.PaymentMethod.Title,
                    PaymentMethodType = t.PaymentMethod.Type,
                    Amount = t.PaymentAmount,
                    PaymentType = ReportPaymentType.Order,
                    OrderType = (int)t.Order.OrderType,
                    OrderNumber = t.Order.OrderNumber,
                    WorkerClosedId = t.Order.WorkerCloseId ?? 0,
                    TableModelId = t.Order.TableModelId,
                    IsCallCenter = (int)t.Order.ExternalOrder == 1,
                    ShiftId = t.Order.WorkerShiftId ?? -1,
                    SearchEntityId = t.OrderId,
                    ExternalOrderType = t.Order.ExternalOrder,
                    ExternalName = t.Order.ExternalName
                });
            
            
            // Debt payments use the payment's own creation time and carry OrderType -1.
            // SearchEntityId points at the debt, not the order, so these rows never feed the
            // change lookup below.
            var debtPaymentQProjection = _dbContext.PayedOrderDebts
                .Select(t => new
                {
                    Id = t.Id,
                    ClosedAt = t.Created,
                    PaymentMethodId = t.PaymentMethodId,
                    PaymentMethodTitle = t.PaymentMethod.Title,
                    PaymentMethodType = t.PaymentMethod.Type,
                    Amount = t.Amount,
                    PaymentType = ReportPaymentType.Debt,
                    OrderType = -1,
                    OrderNumber = t.OrderDebt.Order.OrderNumber,
                    WorkerClosedId = t.WorkerId,
                    TableModelId = t.OrderDebt.Order.TableModelId,
                    IsCallCenter = false,
                    ShiftId = t.WorkerShiftId ?? -1,
                    SearchEntityId = t.OrderDebt.Id,
                    ExternalOrderType = ExternalOrderType.NonExternalOrder,
                    ExternalName = (string)null
                });
            
            // Prepayments have no order, so OrderNumber is "-" and TableModelId is a typed null
            // that matches the int? column of the other projections.
            var prePaymentQProjection = _dbContext.PrePayments
                .OnlyPayed().Select(t => new
                {
                    Id = t.Id,
                    ClosedAt = t.CreatedAt,
                    PaymentMethodId = t.PaymentMethodId,
                    PaymentMethodTitle = t.PaymentMethod.Title,
                    PaymentMethodType = t.PaymentMethod.Type,
                    Amount = t.PaymentAmount,
                    PaymentType = ReportPaymentType.PrePayment,
                    OrderType = -1,
                    OrderNumber = "-",
                    WorkerClosedId = t.WorkerId,
                    TableModelId = (int?) null,
                    IsCallCenter = false,
                    ShiftId = t.WorkerShiftId,
                    SearchEntityId = t.PreOrderId,
                    ExternalOrderType = ExternalOrderType.NonExternalOrder,
                    ExternalName = (string)null
                });
            
            // Personal orders have no payment method row, so they carry PaymentMethodId -1, a
            // fixed title and PaymentType.Terminal. Their ShiftId is always -1 and their
            // SearchEntityId is always 0.
            var personalPaymentQProjection = _dbContext.WorkerPersonalOrders
                .Select(t => new
                {
                    Id = t.Id,
                    ClosedAt = t.Created,
                    PaymentMethodId = -1,
                    PaymentMethodTitle = "Заказ сотрудника",
                    PaymentMethodType = PaymentType.Terminal,
                    Amount = t.Total,
                    PaymentType = ReportPaymentType.PersonalOrder,
                    OrderType = -1,
                    OrderNumber = t.OrderNumber,
                    WorkerClosedId = t.WorkerClosedId ?? 0,
                    TableModelId = (int?)null,
                    IsCallCenter = false,
                    ShiftId = -1,
                    SearchEntityId = 0,
                    ExternalOrderType = ExternalOrderType.NonExternalOrder,
                    ExternalName = (string)null
                });

            // Union, not concatenation, so rows that match in every column collapse into one. The
            // inclusive From and To range on ClosedAt is passed through WhereIf with the condition
            // IgnoreDate == false.
            var paymentsProjection = orderPaymentQProjection.Union(debtPaymentQProjection)
                .Union(prePaymentQProjection)
                .Union(personalPaymentQProjection)
                .WhereIf(reportByPaymentsQuery.IgnoreDate == false, t =>
                        t.ClosedAt >= reportByPaymentsQuery.From &&
                        t.ClosedAt <= reportByPaymentsQuery.To)
                .Select(t =>
                    new PaymentDataDtoV2
                    {
                        ClosedAt = t.ClosedAt,
                        EntityId = t.Id,
                        OrderType = t.OrderType,
                        OrderNumber = t.OrderNumber,
                        PaymentMethodId = t.PaymentMethodId,
                        PaymentMethodTitle = t.PaymentMethodTitle,
                        PaymentAmount = t.Amount,
                        WorkeClosedId = t.WorkerClosedId,
                        TableModelId = t.TableModelId,
                        ReportPaymentType = t.PaymentType,
                        IsCallCenter = t.IsCallCenter,
                        ShiftId = t.ShiftId,
                        SearchEntityId = t.SearchEntityId,
                        ExternalOrderType = t.ExternalOrderType,
                        ExternalName = t.ExternalName
                    });

            // The name filter needs both a non-default ExternalOrderType and a non-empty name. It
            // then does a case-insensitive contains match on ExternalName, for example "%abc%",
            // and does not filter on the type itself.
            if (reportByPaymentsQuery.ExternalOrderType != ExternalOrderType.NonExternalOrder &&
                !string.IsNullOrEmpty(reportByPaymentsQuery.ExternalName))
                paymentsProjection = paymentsProjection.Where(t =>
                    EF.Functions.ILike(t.ExternalName, string.Format("%{0}%", reportByPaymentsQuery.ExternalName)));

            // A WorkerClosedId of 0 means no filter, and it cannot pick out rows whose closing
            // worker was defaulted to 0.
            if (reportByPaymentsQuery.WorkerClosedId != 0)
                paymentsProjection = paymentsProjection.Where(t =>
                    t.WorkeClosedId == reportByPaymentsQuery.WorkerClosedId);

            // ReportPaymentType.All leaves the rows unfiltered, and any other value keeps only
            // that source.
            if (reportByPaymentsQuery.ReportPaymentType != ReportPaymentType.All)
                paymentsProjection = paymentsProjection.Where(t =>
                    (int) t.ReportPaymentType == (int) reportByPaymentsQuery.ReportPaymentType);

            // OrderNumber must match exactly. Prepayment rows match only the literal "-".
            if (!string.IsNullOrWhiteSpace(reportByPaymentsQuery.OrderNumber))
                paymentsProjection = paymentsProjection.Where(t =>
                    t.OrderNumber == reportByPaymentsQuery.OrderNumber);

            if (reportByPaymentsQuery.ExcludeWorkerPersonalOrder)
                paymentsProjection = paymentsProjection.Where(t =>
                    t.ReportPaymentType != ReportPaymentType.PersonalOrder);

            // The result is reassigned, so the order-type filter stacks on the filters above.
            // Non-order rows have OrderType -1.
            paymentsProjection = FilterOrderTypes(paymentsProjection,
                reportByPaymentsQuery.OrderType);

            // ShiftNumber is applied only when it parses as an integer, for example "42". Text
            // that does not parse leaves the shift unfiltered.
            if (int.TryParse(reportByPaymentsQuery.ShiftNumber, out var workerShiftId))
                paymentsProjection = paymentsProjection.Where(t => t.ShiftId == workerShiftId);

            // Collects the distinct order ids behind the filtered order-payment rows, so an order
            // paid in several parts adds its change only once.
            var data = await paymentsProjection
                .Where(t => t.ReportPaymentType == ReportPaymentType.Order)
                .Select(t => t.SearchEntityId)
                .Distinct()
                .ToListAsync();

            // Example: payments of 1000 and 500 on one order with Change 100 give an orders amount
            // of 1400 and count 100 toward ChangeAmount.
            var total = await _dbContext.Orders.Where(t => data.Any(id => t.Id == id)).SumAsync(t => t.Change);

            // Newest rows come first. Page 3 with size 20 skips 40 rows, so CurrentPage counts
            // from 1.
            var list = await paymentsProjection
                .OrderByDescending(x => x.ClosedAt)
                .Skip((reportByPaymentsQuery.CurrentPage - 1) * reportByPaymentsQuery.PageSize)
                .Take(reportByPaymentsQuery.PageSize)
                .AsNoTracking()
                .ToListAsync();

            // Each row triggers its own lookups, so the number of queries grows with PageSize.
            foreach (var dto in list)
            {
                // A worker id that is not found, including the defaulted 0, leaves
                // WorkerClosedName null.
                dto.WorkerClosedName = (await _dbContext.Workers.FindAsync(dto.WorkeClosedId))?.Name;

                if (dto.TableModelId != null)
                    dto.TableTitle = (await _dbContext.Tables.FindAsync(dto.TableModelId))?.Title;
            }
            
            // Sums every filtered row across all pages, not just the current page.
            var amount = await paymentsProjection.SumAsync(t => t.PaymentAmount);

            // Every figure here runs its own query over the same filtered projection, apart from
            // the change total computed above. Only the order sum and Total have the change taken
            // out.
            var result = new PaymentsPagination
            {
                ItemsCount = await paymentsProjection.CountAsync(),
                Items = list,
                DebtPaymentsAmount = await paymentsProjection.Where(t =>
                    (int)t.ReportPaymentType == (int)ReportPaymentType.Debt).SumAsync(t => t.PaymentAmount),
                OrdersPaymentAmount = await paymentsProjection.Where(t =>
                    (int) t.ReportPaymentType == (int) ReportPaymentType.Order).SumAsync(t => t.PaymentAmount) - total,
                PrePaymentAmount = await paymentsProjection.Where(t =>
                    (int)t.ReportPaymentType == (int)ReportPaymentType.PrePayment).SumAsync(t => t.PaymentAmount),
                Total = amount - total,
                ChangeAmount = total
            };

            // Items holds only the current page, while ItemsCount and the amounts cover every
            // filtered row.
            return result;
        }
    }
}
