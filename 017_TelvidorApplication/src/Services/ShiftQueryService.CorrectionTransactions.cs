using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Exceptions;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Dapper;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Telvidor.Application.Contract.Model;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract;
using TelviDor.Shared.Helpers;

namespace Telvidor.Application.Services
{
    public partial class ShiftQueryService : IShiftQueryService
    {
        /// <summary>
        /// Fills WorkerShiftCorrectionTransactions on the given DTO with the shift's correction
        /// transactions, then attaches the order number to each one that refers to an order.
        /// </summary>
        private async Task LoadWorkerShiftTransactions(WorkerShiftDto workerShiftDto)
        {
            // Both correction types are loaded. Amount is kept as stored, and IsNegative tells the
            // caller which type the row came from. A null FromWorkerShiftId or TransactionModelId
            // becomes 0, so ModelId 0 means the transaction has no linked model.
            workerShiftDto.WorkerShiftCorrectionTransactions = await _dbContext.AccountTransactions
                .Where(t => t.TransactionType == TransactionType.WorkerShiftCorrections ||
                            t.TransactionType == TransactionType.WorkerShiftCorrectionsNegative)
                .Where(t => t.FromWorkerShiftId == workerShiftDto.Id)
                .Select(t => new WorkerShiftCorrectionTransactions
                {
                    Amount = t.Amount,
                    OrderFromWorkerShiftId = t.FromWorkerShiftId ?? 0,
                    ModelId = t.TransactionModelId ?? 0,
                    TransactionDate = t.TransactionDate,
                    IsNegative = t.TransactionType == TransactionType.WorkerShiftCorrectionsNegative
                }).ToListAsync();

            // With no corrections the order lookup is skipped entirely, and the list stays empty
            // rather than null.
            if (workerShiftDto.WorkerShiftCorrectionTransactions.Any())
            {
                // Corrections with ModelId 0 are left out of the order lookup, since they have no
                // order to match.
                var ordersIdList = workerShiftDto.WorkerShiftCorrectionTransactions.Where(t => t.ModelId > 0).Select(t => t.ModelId).ToArray();
                var orders = await _dbContext.Orders
                    .Where(t => ordersIdList.Contains(t.Id))
                    .Select(t => new { t.OrderNumber, t.Id })
                    .ToDictionaryAsync(t => t.Id, t => t.OrderNumber);

                // A correction whose ModelId matches no order keeps its OrderNumber unset instead
                // of causing an error.
                foreach (var task in workerShiftDto.WorkerShiftCorrectionTransactions)
                {
                    if (orders.TryGetValue(task.ModelId, out var orderNumber))
                    {
                        task.OrderNumber = orderNumber;
                    }
                }
            }
        }
#if false // another version of the shift view (courier/express deliveries, accountings, finance services of another program); nothing calls it
        /// <summary>
        /// Builds the overall summary for one shift of the request's main company. The call fails
        /// with a message when no such shift is found.
        /// </summary>
        public async Task<Result<ShiftOverallResponse>> GetShift(int shiftId, bool generateItems)
        {
            // The first settings row is read here but only used in the express branch, for
            // ExpressCargoCode.
            var applicationSetting = await _dbContext.ApplicationSettings.FirstOrDefaultAsync();
            // The company filter means a shift belonging to another main company is reported
            // exactly like a missing one.
            var workerShiftDto = await _dbContext.WorkerShifts
                 .Where(ws => ws.MainCompanyId == _requestMainCompanyContext.MainCompanyId)
                 .Where(ws => ws.Id == shiftId)
                 .ProjectToType<WorkerShiftDto>()
                 .FirstOrDefaultAsync();

            if (workerShiftDto == null)
            {
                return new Result<ShiftOverallResponse>()
                    .Fail("Не удалось найти данную смену");
            }

            // Corrections are loaded before the response is built, so the WorkerShift returned
            // already carries them.
            await LoadWorkerShiftTransactions(workerShiftDto);

            // Order counts are grouped by order type and cover every status, unlike the
            // status-filtered counts below.
            var ordersCount = await _dbContext.Orders
                .Where(o => o.WorkerShiftId == workerShiftDto.Id)
                .GroupBy(o => o.OrderTypeId)
                .Select(o => new OrdersCountOrderType { OrderCount = o.Count(), OrderType = o.Key }).ToListAsync();

            // These reasons mark orders that were created to close faster. They are loaded into
            // memory and then used inside the two count queries below.
            var fasterCloseOrderReasons = await _dbContext.OrderReasons
                .Where(x => x.MainCompanyId == _requestMainCompanyContext.MainCompanyId)
                .Where(x => x.OrderReasonType == OrderReasonType.FasterOrderClosing)
                .Select(x => x.Id)
                .ToListAsync();

            // This query is not executed yet and is reused for both counts below. It covers direct
            // orders that are delivered, delivered to an invalid address or failed, and that have
            // either a company or a white-label company.
            var ordersForCount = _dbContext.Orders
                .Where(x => x.WorkerShiftId == shiftId)
                .Where(x => x.OrderTypeId == OrderType.DirectOrder)
                .Where(x => x.OrderStatus == OrderStatusType.Delivered || x.OrderStatus == OrderStatusType.DeliveredInvalidAddress||
                x.OrderStatus == OrderStatusType.Failed)
                .Where(x => x.Company != null || x.WhiteLabelCompanyId != null);

            // Counts orders with no creation reason, or whose reason is not a faster-closing one.
            // Together with the next count it splits ordersForCount exactly: for example, 10
            // matching orders of which 3 have a faster-closing reason give 7 here and 3 below.
            var ordersCountPortal = await ordersForCount
                .Where(x => x.CreationReasonId == null ||
                !fasterCloseOrderReasons.Contains(x.CreationReasonId.Value))
                .CountAsync();

            // Counts orders whose creation reason is one of the faster-closing reasons.
            var portalOrdersMinus = await ordersForCount
                .Where(x => x.CreationReasonId != null &&
                fasterCloseOrderReasons.Contains(x.CreationReasonId.Value))
                .CountAsync();

            var firstSum = await _dbContext.Accountings.Where(x => x.WorkerId == workerShiftDto.WorkerId)
                .Select(x => x.Balance)
                .FirstOrDefaultAsync();

            var lastSum = await _dbContext.Accountings.Where(x => x.WorkerId == workerShiftDto.WorkerId)
            .Select(x => x.Balance)
            .FirstOrDefaultAsync();

            var sum = _dbContext.AccountTransactions
                .Where(x => x.WorkerId == workerShiftDto.WorkerId)
                .Where(x => x.TransactionType == TransactionType.ChangeBalanceManual)
                .Where(x => x.FromWorkerShiftId == shiftId)
                .Select(x => x.Amount)
                .ToListAsync();

            sum.Result.Insert(0, firstSum);
            sum.Result.Insert(sum.Result.Count, lastSum);

            var lastsum = sum.Result[sum.Result.Count - 1] - sum.Result[0];

            // AllOrdersCount covers both delivered statuses for every order type, and
            // CanceledCount covers only failed orders. Neither count is limited to direct or
            // portal orders.
            var joinsResponseShift = new ShiftOverallResponse
            {
                FirstSum = sum.Result[0],
                LastSum = lastsum,
                OrdersCount = ordersCount,
                AllOrdersCount = await _dbContext.Orders
                    .Where(x => x.WorkerShiftId == shiftId)
                    .Where(x => (x.OrderStatusTypeId == (int)OrderStatusType.Delivered) ||
                                (x.OrderStatusTypeId == (int)OrderStatusType.DeliveredInvalidAddress))
                    .CountAsync(),
                CanceledCount = await _dbContext.Orders
                    .Where(x => x.WorkerShiftId == shiftId)
                    .Where(x => (x.OrderStatusTypeId == (int)OrderStatusType.Failed))
                    .CountAsync(),
                PortalOrders = ordersCountPortal,
                PortalOrdersMinus = portalOrdersMinus,
                WorkerShift = workerShiftDto,
            };
            // Category, vehicle, service-item and turnover breakdowns are produced only for
            // express courier shifts.
            if (workerShiftDto.WorkerShiftType == WorkerShiftType.CourierExpress)
            {
                var categories = await _reportService.GetCategories(workerShiftDto.Id);
                joinsResponseShift.Categories = categories;

                var typeOfVehicleSum = await _reportService.GetTypeOfVehicleSum(workerShiftDto.Id);
                joinsResponseShift.TypeOfVehicleSum = typeOfVehicleSum;

                var serviceItemsWithCount =
                    await _reportService.GetServiceItemsWithCount(workerShiftDto.Id, applicationSetting.ExpressCargoCode);
                joinsResponseShift.ServiceItemsWithCounts = serviceItemsWithCount;

                // Turnover figures are requested by worker id rather than shift id.
                joinsResponseShift.ExpressDeliveryPrice = await _financeService.GetFinanceTurnover(workerShiftDto.WorkerId);

                (var expressFixDeliveryPrice, var expressDeliveryLocantaPrice) =
                    await _financeService.GetFinanceTurnoverDetails(workerShiftDto.WorkerId);

                joinsResponseShift.ExpressDeliveryLocantaPrice = expressDeliveryLocantaPrice;
                joinsResponseShift.ExpressFixDeliveryPrice = expressFixDeliveryPrice;
            }
            // ShiftProgress is read again from the shift row by its id alone.
            var shiftProgress = await _dbContext.WorkerShifts.Where(x => x.Id == shiftId)
                                                .Select(x => x.ShiftProgress).FirstOrDefaultAsync();

            joinsResponseShift.ShiftProgress = shiftProgress;

            return new Result<ShiftOverallResponse>()
                .Ok()
                .AddItem(joinsResponseShift);
        }
#endif
    }
}
