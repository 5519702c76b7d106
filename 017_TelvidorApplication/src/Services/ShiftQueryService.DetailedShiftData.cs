using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService : IShiftQueryService
    {
        /// <summary>
        /// Returns EntityNotFound when the shift does not exist; the removed, consumed and service
        /// item lists are filled only when generateItems is true and are empty otherwise.
        /// </summary>
        public async Task<Result<ShiftOverallResponse>> GetDetailedWorkerShiftData(int shiftId, bool generateItems, int currentWorkerId)
        {
            // FirstAsync throws if no application setting row exists.
            var applicationSetting = await _dbContext.ApplicationSetting.FirstAsync();
            var workerShift = await _dbContext.WorkerShifts.FindAsync(shiftId);
            if (workerShift == null)
            {
                return Result<ShiftOverallResponse>.CreateFail(Constants.EntityNotFound);
            }

            var workerShiftTransactionDto = await GetWorkerShiftDetail(shiftId);

            var workerShiftDto = workerShiftTransactionDto.WorkerShiftDto;

            // Kept as an unexecuted query so it can feed both the grouping below and the total
            // count in the response.
            var queryOrder = _dbContext.Orders
                .OnlyPayed()
                .Where(x => x.WorkerShiftId == shiftId);

            var orderQuery = queryOrder
                .GroupBy(t => t.OrderType)
                .Select(t => new OrdersCountOrderType(t.Count(), t.Key));

            var orderOder = await orderQuery.ToListAsync();

            var totalRemovedAmount = 0m;
            var removedItems = Enumerable.Empty<CategoryMin>();
            var categories = Enumerable.Empty<CategoryMin>();
            var workerShiftServiceItems = Enumerable.Empty<ShiftServiceItemDto>();

            if (generateItems)
            {
                removedItems = await GenerateRemovedAndCanceledOrderItemsWorkerShift(shiftId);
                categories = await GenerateConsumedProductsByShiftId(shiftId);

                // The enum names and sort directions do not line up: DescendingByProductPrice
                // sorts ascending by total and ByProductPrice sorts descending, so change them
                // only together with the print layout.
                categories = applicationSetting.WorkerShiftPrintItemSortType switch
                {
                    WorkerShiftPrintItemSortType.None => categories.OrderBy(t => t.Title),
                    WorkerShiftPrintItemSortType.DescendingByProductName => categories.OrderByDescending(t => t.Title),
                    WorkerShiftPrintItemSortType.DescendingByProductPrice => categories.OrderBy(t => t.Total),
                    WorkerShiftPrintItemSortType.ByProductPrice => categories.OrderByDescending(t => t.Total),
                    _ => categories.OrderBy(t => t.Title)
                };

                // Materialize once so the foreach below reassigns Products on the same instances
                // returned in the response, not on objects recreated by a later enumeration.
                categories = categories.ToList();

                foreach (var category in categories)
                {
                    category.Products = OrderWorkerShiftOrderItems(category.Products,
                            applicationSetting.WorkerShiftPrintItemSortType)
                        .ToList();
                }

                workerShiftServiceItems = await GetShiftServiceItems(shiftId);

                var removedProducts = removedItems.SelectMany(f => f.Products);

                // The removed total is taken from the generated item list here and from a separate
                // query in the else branch, so both paths must count the same removed and canceled
                // items.
                totalRemovedAmount = removedProducts.Sum(f => f.Total);
            }
            else
            {
                totalRemovedAmount = await GetTotalCancelAmount(shiftId);
            }

            // Revenue is all payments minus returned prepayments, e.g. 1000 paid with 50 returned
            // gives 950.
            var paymentsTotalAmount = workerShiftDto.PaymentsAmount.Sum(t => t.Amount) -
                                      workerShiftDto.TotalReturnedPrePayment;

            // Only cash payments count toward the box, plus incomes and minus returned prepayments
            // and outcomes, e.g. 600 cash + 100 in - 50 returned - 200 out = 450.
            var amountInCashbox = workerShiftDto.PaymentsAmount.Where(t => t.PaymentType == PaymentType.Cash)
                .Sum(t => t.Amount) + workerShiftDto.TotalIncomes - workerShiftDto.TotalReturnedPrePayment -
                                  workerShiftDto.TotalOutcomes;

            // Uses the same filter as GetShiftServiceItems, so this total matches the sum of the
            // listed service item costs.
            var totalServiceItemCost = await _dbContext.Orders
                .OnlyPayed()
                .Where(x => x.WorkerShiftId == shiftId && x.HasService && !x.ServiceItem.IsCanceled).SumAsync(t=>t.ServiceItemCost);

            var response = new ShiftOverallResponse
            {
                CashAfterClosedShift = workerShiftDto.CashAtEndOfShift,
                CashBeforeOpeningShift = workerShiftDto.CashAtStartOfShift,
                Closed = workerShiftDto.ClosedAt,
                ClosedBy = workerShiftDto.WorkerClosedName,
                Created = workerShiftDto.CreatedAt,
                CreatedBy = workerShiftDto.WorkerCreatedName,
                Debt = workerShiftDto.DebtAmount,
                TotalOrdersCount = await queryOrder.CountAsync(),
                OrdersCountOrderTypes = orderOder,
                PayedDebt = workerShiftDto.PayedDebt,
                DeliveryPrice = workerShiftDto.DeliveryPrice,
                DisplayStayOpenedOrderTotal = applicationSetting.CanCloseShiftIfAnyOrderOpenState,
                TotalServicePercentage = workerShiftDto.ServicePercentage,
                TotalReturnedPrePayment = workerShiftDto.TotalReturnedPrePayment,
                TotalPrePayment = workerShiftDto.TotalPrePayment,
                TotalOutcome = workerShiftDto.TotalOutcomes,
                TotalIncome = workerShiftDto.TotalIncomes,
                Id = workerShiftDto.Id,
                TotalCollection = workerShiftDto.TotalCollection,
                PaymentsAmount = workerShiftDto.PaymentsAmount,
                TotalCancel = totalRemovedAmount,
                RemovedProducts = removedItems,
                TotalAmountInCurrentShift = workerShiftDto.Total,
                AmountInCashbox = amountInCashbox,
                Categories = categories,
                TotalRevenue = paymentsTotalAmount,
                ShiftServiceItems = workerShiftServiceItems,
                TotalServiceItem = totalServiceItemCost,
                TotalBonus = workerShiftDto.TotalBonus
            };

            return Result<ShiftOverallResponse>.CreateSuccess(response);
        }

#if false // another version (service percentage types of another program); ShiftQueryService.ServiceAndRemovedItems.cs holds GetShiftServiceItems
        public async Task<IEnumerable<ShiftServiceItemDto>> GetShiftServiceItems(int shiftId)
        {
            var data = await _dbContext.Orders
                .OnlyPayed()
                .Where(x => x.WorkerShiftId == shiftId && x.HasService && !x.ServiceItem.IsCanceled)
                .GroupBy(t => t.ServiceItem.ServicePercentageType).Select(t =>
                    new ShiftServiceItemDto(t.Key, t.Count(), t.Sum(c => c.ServiceItemCost))).ToListAsync();

            if (!data.Any())
            {
                return Enumerable.Empty<ShiftServiceItemDto>();
            }

            // With at most two service percentage types, a count of two means both DineIn and
            // Takeaway are already present, so no zero row is needed.
            if (data.Count == 2)
            {
                return data;
            }

            // A single group gets a zero-count, zero-cost row for the other type, so the report
            // always lists both types or none.
            if (data.Any(t => t.ServicePercentageType == ServicePercentageType.Takeaway))
            {
                data.Add(new ShiftServiceItemDto(ServicePercentageType.DineIn, 0, 0));
                return data;
            }

            if (data.Any(t => t.ServicePercentageType == ServicePercentageType.DineIn))
            {
                data.Add(new ShiftServiceItemDto(ServicePercentageType.Takeaway, 0, 0));
                return data;
            }

            // A single group of any other type yields an empty list rather than a one-row result.
            return Enumerable.Empty<ShiftServiceItemDto>();
        }
#endif
    }
}
