using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mapster;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {
        public static async Task<PaymentTransactionCategoryItem> GetClosingShiftTransactionCategory(
            this TelviDorDbContext dbContext)
        {
            var closingShiftCat = await dbContext.PaymentTransactionCategoryItems
                .FirstOrDefaultAsync(x => x.TransactionCategoryType == PaymentTransactionCategoryType.ClosingShift);

            return closingShiftCat;
        }

#if false // another version of this query (fields of another program); DbContextExtensions.RecipePricesAndPrepayments.cs holds it
        public static async ValueTask<List<PreOrderPrePaymentGetDto>> GetOrderPreorderPrepayments(this TelviDorDbContext dbContext, int orderId)
        {
            // Throws when the order has no undeleted pre-order.
            var preOrder = await dbContext.PreOrders.FirstAsync(f => f.OrderId == orderId && !f.IsDeleted);
            return await dbContext.PrePayments.Where(f => f.PreOrderId == preOrder.Id && !f.IsDeleted)
                .Select(t => new PreOrderPrePaymentGetDto(
                    t.Id,
                    t.PaymentAmount,
                    t.PaymentMethodId,
                    t.PaymentMethod.Title,
                    t.CreatedAt,
                    t.PreOrderId,
                    t.PaymentMethod.Type,
                    t.PaymentMethod.GuidId))
                .ToListAsync();
        }
#endif

        public static async Task<bool> OrderHasAnyPreOrderPrepaymentsOrOrderPrePayments(this TelviDorDbContext dbContext, int orderId)
        {
            bool hasPrePayment = await dbContext.OrderPayments
                .AnyAsync(t => t.OrderId == orderId && t.IsPrepay);

            // Order payments flagged as prepay are checked first; pre-order prepayments are
            // queried only when none are found.
            if (!hasPrePayment)
            {
                // Only Payed or Accepted prepayments count here; unlike OnlyPayed, closed
                // pre-orders are not excluded.
                hasPrePayment = await dbContext.PrePayments
                    .AnyAsync(t => t.PreOrder.OrderId == orderId
                                   && (t.State == PrePaymentState.Payed ||
                                       t.State == PrePaymentState.Accepted));
            }

            return hasPrePayment;
        }

        /// <summary>
        /// Sums to 0 when the order has no counted prepayments.
        /// </summary>
        public static async Task<decimal> GetPreOrderPrepaymentsAmountByOrderId(this TelviDorDbContext dbContext, int orderId)
        {
            return await dbContext
                .PrePayments
                .Where(f => f.PreOrder.OrderId == orderId)
                .OnlyPayed()
                .SumAsync(f => f.PaymentAmount);
        }

        /// <summary>
        /// Only items that follow the product price are updated; changes are left tracked and
        /// unsaved, and NeedSync marks them for synchronization.
        /// </summary>
        public static async Task SetNewPriceProductGroupItems(this DbContextBase dbContext, int productId, decimal newPrice)
        {
            var productGroupItemList = await dbContext
                .ProductGroupItems
                .Where(t => t.ProductId == productId && t.SynchronizeWithCurrentProduct)
                .ToListAsync();
            foreach (var productGroupItem in productGroupItemList)
            {
                productGroupItem.Price = newPrice;
                productGroupItem.NeedSync = true;
            }
        }

        public static async Task GenerateNewHashForProductGroupsByProductId(this DbContextBase dbContext, int productId)
        {
            var productGroupIdList =
                await GetProductGroupsByProductId(dbContext, productId);

            await GenerateNewHashForProductGroups(dbContext, productGroupIdList);
        }

        public static async Task<IEnumerable<int>?> GetProductGroupsByProductId(this DbContextBase dbContext, int productId)
        {
            // GroupBy on the group id yields each product group once, even when the product
            // appears in it several times.
            return await dbContext.ProductGroupItems
                    .Where(t => t.ProductId == productId)
                    .GroupBy(t => t.ProductGroupId)
                    .Select(t => t.Key)
                    .ToListAsync();
        }

        /// <summary>
        /// A fresh Guid per group changes its hash so any consumer comparing hashes sees the group
        /// as modified; changes are not saved here.
        /// </summary>
        public static async Task GenerateNewHashForProductGroups(
            this DbContextBase dbContext, IEnumerable<int>? productGroupIdList)
        {

            foreach (var productGroupId in productGroupIdList)
            {
                var productGroup = await dbContext.ProductGroups.FindAsync(productGroupId);
                productGroup.Hash = Guid.NewGuid().ToString();
            }
        }

#if false // another version of this query (fields of another program); DbContextExtensions.PaymentData.cs holds it
        public static async Task<IEnumerable<IPaymentData>> ToPaymentData(this TelviDorDbContext dbContext, IEnumerable<OrderPayment> orderPayments)
        {
            var paymentMethodIds = orderPayments
                .Select(t => t.PaymentMethodId)
                .Distinct()
                .ToArray();

            // Each payment method is loaded once, keyed by id; a payment whose method is absent
            // makes the indexer below throw.
            var paymentMethodsByIds = await dbContext
                .PaymentMethods
                .Where(t => paymentMethodIds.Contains(t.Id))
                .AsNoTracking()
                .Select(t => new { PaymentMethodId = t.Id, t.Title, t.Type, t.GuidId })
                .ToDictionaryAsync(t => t.PaymentMethodId, t => t);

            // The result is lazily evaluated; DisplayPaymentAmount holds the rounded amount while
            // PaymentAmount keeps the exact value.
            return orderPayments
                .Select(t => new PaymentData()
                {
                    PaymentMethodId = t.PaymentMethodId,
                    PaymentType = paymentMethodsByIds[t.PaymentMethodId].Type,
                    Title = paymentMethodsByIds[t.PaymentMethodId].Title,
                    DisplayPaymentAmount = t.PaymentAmount.RoundAmount(),
                    PaymentAmount = t.PaymentAmount,
                    Tip = t.Tip,
                    GuidId = paymentMethodsByIds[t.PaymentMethodId].GuidId
                });

        }
#endif


        public static IQueryable<OrderPayment> OnlyPayed(this IQueryable<OrderPayment> orderPayments)
        {
            // A payment counts unless its order is canceled or marked as not paid externally.
            return orderPayments.Where(x =>
                    !x.Order.IsCanceled &&
                    x.Order.ExternalPaymentStatus != ExternalPaymentStatus.NotPayed);
        }

        public static IQueryable<Order> OnlyPayed(this IQueryable<Order> orders)
        {
            return orders.Where(x =>
                !x.IsCanceled &&
                x.ExternalPaymentStatus != ExternalPaymentStatus.NotPayed);
        }

        public static IQueryable<OrderItem> OnlyPayed(this IQueryable<OrderItem> orders)
        {
            return orders.Where(x =>
                !x.Order.IsCanceled &&
                x.Order.ExternalPaymentStatus != ExternalPaymentStatus.NotPayed);
        }

        public static IQueryable<OrderItem> OnlyPayed(this IQueryable<OrderItem> orders, bool mustInclude,
            System.Linq.Expressions.Expression<Func<OrderItem, bool>> predicate)
        {
            // With mustInclude the paid items must also meet the predicate.
            return orders.OnlyPayed().WhereIf(mustInclude, predicate);
        }

        public static IQueryable<PrePayment> OnlyPayed(this IQueryable<PrePayment> prePayments)
        {
            // Prepayments of closed pre-orders are excluded, and only Accepted or Payed states are
            // counted.
            return prePayments.Where(t => t.PreOrder.State != PreOrderState.Close)
                .Where(x =>
                    x.State == PrePaymentState.Accepted
                    || x.State == PrePaymentState.Payed);
        }

        public static async ValueTask<decimal> GetPreOrderPrepaymentsAmountByPreOrderId(this TelviDorDbContext dbContext, int? preOrderId)
        {
            // An order without a pre-order has no prepayments, so 0 is returned without querying.
            if (preOrderId == null)
                return 0m;

            return await dbContext.PrePayments
                .Where(t => t.PreOrderId == preOrderId)
                .OnlyPayed()
                .SumAsync(t => t.PaymentAmount);
        }

        public static Task<bool> HasOrderInCurrentTable(this TelviDorDbContext dbContext, int tableId)
        {
            // An in-table order blocks the table only while it is open and not waiting for the
            // table to be cleared.
            return dbContext.Orders.AsNoTracking()
                .AnyAsync(z =>
                    z.Closed ==
                    DateTime.MinValue /* Заказы со временем "Закрыто" равным DateTime.MinValue считаются открытыми */
                    && z.TableModelId == tableId
                    && z.OrderType == OrderType.InTable
                    && !z.AwaitingEmptyTable);
        }

#if false // another version of this query (fields of another program); DbContextExtensions.ShiftPaymentTotals.cs holds it
        public static async Task<ShiftPaymentRoot> GetShiftPaymentTotals(
            this TelviDorDbContext dbContext,
            int shiftId
        )
        {
            // The lookup may return null; then only payments made in this shift are counted.
            var closingShiftCat = await dbContext.GetClosingShiftTransactionCategory();
            var closingShiftCatId = closingShiftCat?.Id;

            // Counts payments made in this shift, plus payments closed in this shift whose order
            // transaction carries the closing-shift category.
            var orderPayments = await dbContext.OrderPayments
                .Where(f => f.WorkerShiftId == shiftId || (closingShiftCatId != null &&
                                                           f.WorkerShiftClosedId == shiftId &&
                                                           f.Order.OrderPaymentTransaction.TransactionCategoryItemId ==
                                                           closingShiftCatId))
                .OnlyPayed()
                .Select(x => new ShiftPaymentTotal(x.PaymentAmount, x.PaymentMethodId, x.PaymentMethod.AccountId,
                    x.PaymentMethod.Type))
                .ToListAsync();

            // Prepayments canceled during this shift are reported separately as returned amounts.
            var returnedBills = await GetPrePaymentReturtedData(dbContext, shiftId);

            var accounts = await dbContext.Accounts
                .Where(f => f.ShiftId == shiftId)
                .Select(f => new { PaymentAccountId = f.Id, f.Balance }).ToListAsync();

            return new ShiftPaymentRoot(orderPayments, returnedBills, accounts);
        }
#endif

        private static async Task<List<ShiftPaymentTotal>> GetPrePaymentReturtedData(
            this DbContextBase dbContext, int shiftId)
        {
            return await dbContext.PrePayments
                .Where(f => f.State == PrePaymentState.Canceled)
                .Where(f => f.CanceledWorkerShiftId == shiftId)
                .Select(x => new ShiftPaymentTotal(x.PaymentAmount, x.PaymentMethodId, x.PaymentMethod.AccountId, x.PaymentMethod.Type))
                .ToListAsync();
        }

        public static async Task HandleOrderItemWorkerPercent(
            this TelviDorDbContext dbContext, OrderItem orderItem, OrderType orderType, string? customerPhoneNumber = null)
        {
            var worker = await dbContext.Workers.FindAsync(orderItem.WorkerId);
            if (worker == null)
            {
                return;
            }

            // The aggregator flag is cleared so an aggregator order matches the same
            // OrderTypePercents row as its plain order type; e.g. InTable | AggregatorOrder is
            // looked up as InTable.
            orderType &= ~OrderType.AggregatorOrder;
            decimal percent = worker.Percent;

            var orderTypePercent = await dbContext.OrderTypePercents
                .FirstOrDefaultAsync(t => t.OrderType == orderType
                                          && t.IsActive);

            // An active order-type percent replaces the worker's own percent; a customer phone
            // number selects the with-phone rate.
            if (orderTypePercent != null)
            {
                percent = orderTypePercent.PercentWithoutPhoneNumber;
                if (!String.IsNullOrWhiteSpace(customerPhoneNumber))
                {
                    percent = orderTypePercent.PercentWithPhoneNumber;
                }
            }

            orderItem.WorkerPercent = percent;
        }

        public static async Task HandleOrderItemsWorkerPercent(
            this TelviDorDbContext dbContext, IEnumerable<OrderItem> orderItems, OrderType orderType, string? customerPhoneNumber)
        {

            var workersIdList = orderItems.Where(t => t.WorkerId.HasValue)
                .Select(t => t.WorkerId)
                .Distinct();

            var workers =
                await dbContext.Workers
                    .Where(t => workersIdList.Contains(t.Id))
                    .ToDictionaryAsync(t => t.Id, t => t.Percent);

            // The aggregator flag is cleared so aggregator orders share the percent row of their
            // base order type.
            orderType &= ~OrderType.AggregatorOrder;
            decimal? orderTypePercentValue = null;

            var orderTypePercent = await dbContext.OrderTypePercents
                .FirstOrDefaultAsync(t => t.OrderType == orderType
                                          && t.IsActive);

            if (orderTypePercent != null)
            {
                orderTypePercentValue = orderTypePercent.PercentWithoutPhoneNumber;
                if (!String.IsNullOrWhiteSpace(customerPhoneNumber))
                {
                    orderTypePercentValue = orderTypePercent.PercentWithPhoneNumber;
                }
            }

            // Items without a worker, or whose worker is not found, keep their current
            // WorkerPercent.
            foreach (var orderItem in orderItems.Where(t => t.WorkerId.HasValue))
            {
                if (workers.TryGetValue(orderItem.WorkerId.Value, out int workerPercent))
                {
                    // The order-type percent, when present, wins over the worker's own percent.
                    orderItem.WorkerPercent = orderTypePercentValue ?? workerPercent;
                }
            }
        }

        public static async Task<(decimal workerCreatedPercent, decimal workerClosedPercent, decimal waiterPercent)> GetWorkersPercent(
           this TelviDorDbContext dbContext, int? waiterId, int? workerCreatedId, int? workerClosedId, OrderType orderType,
           string? customerPhoneNumber)
        {
            var workers = await dbContext.Workers
                .Where(t => t.Id == waiterId || t.Id == workerCreatedId || t.Id == workerClosedId)
                .ToDictionaryAsync(t => t.Id, t => t.Percent);

            // A null id is looked up as 0, so a missing worker yields a percent of 0.
            int waiterPercent = workers.TryGetValue(waiterId ?? 0, out int waiterPercent1) ? waiterPercent1 : default;
            int workerCreatedPercent =
                workers.TryGetValue(workerCreatedId ?? 0, out int workerCreatedPercent1) ? workerCreatedPercent1 : default;
            int workerClosedPercent =
                workers.TryGetValue(workerClosedId ?? 0, out int workerClosedPercent1) ? workerClosedPercent1 : default;

            // The aggregator flag is cleared so aggregator orders share the percent row of their
            // base order type.
            orderType &= ~OrderType.AggregatorOrder;

            var orderTypePercent = await dbContext.OrderTypePercents
                .FirstOrDefaultAsync(t => t.OrderType == orderType
                                          && t.IsActive);

            // An active order-type percent overrides all three worker percents with one value;
            // worker percents apply only when no such row exists.
            if (orderTypePercent != null)
            {
                decimal orderTypePercentValue = orderTypePercent.PercentWithoutPhoneNumber;
                if (!String.IsNullOrWhiteSpace(customerPhoneNumber))
                {
                    orderTypePercentValue = orderTypePercent.PercentWithPhoneNumber;
                }

                return (orderTypePercentValue, orderTypePercentValue, orderTypePercentValue);
            }

            // In the order its callers read: creator's, closer's, waiter's.
            return (workerCreatedPercent, workerClosedPercent, waiterPercent);
        }

        public static Task<List<PreOrderPrePaymentGetDto>>? GetAcceptedOrCreatedPreOrderPrepayments(this TelviDorDbContext dbContext, int preOrderId)
        {
            return dbContext.PrePayments
                .Where(t => t.PreOrderId == preOrderId)
                .OnlyPayed()
                .Select(t => new PreOrderPrePaymentGetDto(
                        t.Id,
                        t.PaymentAmount,
                        t.PaymentMethodId,
                        t.PaymentMethod.Title,
                        t.CreatedAt,
                        t.PreOrderId,
                        t.PaymentMethod.Type,
                        t.PaymentMethod.GuidId
                    ))
                .ToListAsync();
        }

        public static Task<bool> IsVCRConfigured(this TelviDorDbContext dbContext)
        {
            // A register counts as set up only when an active setting uses one of the
            // ConfiguredTypes.
            return dbContext.VCRSettings
                .AnyAsync(t => t.IsActive
                               && ConfiguredTypes.Contains(t.VCR));
        }
    }
}
