/*
 * Three read-only report queries on the shared _dbContext, each built as an Entity Framework Core
 * projection so only the listed columns are read. The coefficient report loads matching order
 * items into memory and groups them there by worker and then by product. The pre-order and order
 * detail reports each fetch one record with its nested data in a single projected query and return
 * null when the id matches nothing. The order detail then runs follow-up queries, in order, for
 * removed items, pre-order prepayments and the titles of united tables, all of which build on the
 * first result.
 */
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ReportService
    {
        /// <summary>
        /// Returns one model per worker who added items in the range, with one row per product
        /// whose coefficient is above zero. A worker whose items all have a zero coefficient still
        /// gets a model, with an empty list.
        /// </summary>
        public async Task<List<ProductCoefficientReportModel>> GenerateProductCoefficientReport(DateTime from, DateTime to)
        {
            // Canceled orders and items without a worker are left out; both date bounds are inclusive.
            var products = await _dbContext.OrderItems
                .Where(x => !x.Order.IsCanceled)
                .Where(x => x.WorkerId != null)
                .Where(x => x.Created >= from && x.Created <= to)
                .Select(x => new
                {
                    Product = new ProductDisplayDto { Id = x.Product.Id, Title = x.Product.Title },
                    x.Product.Coefficient,
                    x.Count,
                    x.WorkerId,
                    WorkerName = x.Worker.Name,
                    x.OrderId
                }).ToListAsync();

            // Everything after the query runs in memory on the fetched rows, so the work grows
            // with the number of items in the range.
            var models = new List<ProductCoefficientReportModel>();
            // WorkerId is nullable, but the query dropped null workers, so Key.Value below never
            // sees null. Workers come out in the order GroupBy first meets them in the fetched
            // rows, which carry no ordering.
            foreach (var worker in products.GroupBy(x => x.WorkerId))
            {
                // Orders are counted over all the worker's items, so every product row of the worker
                // carries the same order count.
                var ordersCount = worker.GroupBy(t => t.OrderId).Count();
                // Example: a worker has order 1 with product A (coefficient 2, count 3), and order
                // 2 with product A (count 1) and product B (coefficient 0). ordersCount is 2. A
                // gives one row with ProductSoldCount 4, CurrentCoefficient 2 and OrdersCount 2,
                // while B gives no row, though order 2 still counts. CurrentCoefficient is taken
                // from the first item, since every item of a product was read with that product's
                // coefficient in the same query.
                models.Add(new ProductCoefficientReportModel
                {
                    WorkerId = worker.Key.Value,
                    WorkerName = worker.First().WorkerName,
                    ProductCoefficients = worker.Where(t => t.Coefficient > 0)
                        .GroupBy(x => x.Product.Id)
                        .Select(x => new ProductCoefficientItem
                        {
                            Product = x.First().Product,
                            CurrentCoefficient = x.First().Coefficient,
                            ProductSoldCount = x.Sum(f => f.Count),
                            OrdersCount = ordersCount
                        })
                        .OrderBy(x => x.CoefficientSatisfied)
                        .ThenBy(x => x.Product.Title)
                        .ToList()
                });
            }

            // An empty list is returned when no items match.
            return models;
        }

        /// <summary>
        /// Returns null when no pre-order has this id. Optional table, hall, address and customer
        /// links are tested by their foreign-key ids, so a missing link gives null text.
        /// ServiceTotal example: flagged item totals of 100 and 50 with ServicePercentage 10 give
        /// 15, and unflagged items add nothing. Prepayments are listed in every State. A modifier's
        /// Total is computed here, charging only the amount above FreeAmount: Amount 3, FreeAmount
        /// 1 and Price 5 give 10, and Amount 1 with FreeAmount 2 gives 0.
        /// </summary>
        public async Task<ReportPreOrderDetail> GeneratePreOrderDetailReport(int id)
        {
            // Service total is the pre-order's percentage of the lines flagged for service, as for orders.
            return await _dbContext.PreOrders.AsNoTracking()
                .Where(x => x.Id == id)
                .Select(x => new ReportPreOrderDetail
                {
                    PreOrderId = x.Id,
                    CreatedAt = x.CreatedAt,
                    ReservedAt = x.ReservedAt,
                    Comment = x.Comment,
                    TableTitle = x.TableModelId != null ? x.TableModel.Title : null,
                    HallTitle = x.TableModelId != null ? x.TableModel.Hall.Title : null,
                    OrderType = x.OrderType,
                    CustomerAddress = x.CustomerAddressId != null ? x.CustomerAddress.Address : null,
                    CustomerPhoneNumber = x.CustomerId != null ? x.Customer.PhoneNumber : null,
                    DeliveryPrice = x.DeliveryPrice,
                    Total = x.Total,
                    ServiceTotal = x.PreOrderItems.Where(i => i.UseInServicePercentage).Sum(i => i.Total) * x.ServicePercentage / 100,
                    DiscountTotal = x.DiscountTotal,
                    PrePayments = x.PrePayments.Select(t => new PrePaymentGetDtoEx
                    {
                        Id = t.Id,
                        Amount = t.PaymentAmount,
                        PaymentMethodId = t.PaymentMethodId,
                        PaymentMethodTitle = t.PaymentMethod.Title,
                        CreatedAt = t.CreatedAt,
                        PreOrderId = t.PreOrderId,
                        PaymentType = t.PaymentMethod.Type,
                        GuidId = t.PaymentMethod.GuidId,
                        WorkerName = t.Worker.Name,
                        State = t.State
                    }).ToList(),
                    OrderItems = x.PreOrderItems.Select(i => new OrderItemReportDto
                    {
                        Id = i.Id,
                        ProductTitle = i.Product.Title,
                        Count = i.Count,
                        Price = i.Price,
                        Total = i.Total,
                        Created = i.CreatedAt,
                        UsedInServicePercentage = i.UseInServicePercentage,
                        Modifiers = i.PreOrderItemModifiers.Select(m => new OrderItemModifierReportDto
                        {
                            ModifierId = m.ModifierProductId,
                            Title = m.ModifierProduct.Title,
                            Amount = m.Amount,
                            Price = m.Price,
                            Total = (m.Amount > m.FreeAmount ? m.Amount - m.FreeAmount : 0) * m.Price
                        }).ToList()
                    }).ToList()
                })
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns null when no order has this id; otherwise one projection fills every field, with
        /// the OrderReturns and Workers lookups evaluated as part of the same query. Absent parts
        /// get fixed values: no service item gives ServiceItemId 0, IsServiceItemCanceled false and
        /// null Intervals, and no debt gives DebtAmount and PayedDebtAmount 0 with null Debt and
        /// DebtPayments. ReturnDto is the first non-canceled return, with ReturnAmount the sum of
        /// its lines. Creator and closer names are null when no worker has that id. Unlike the
        /// pre-order report, modifier totals are read as stored.
        /// </summary>
        public async Task<ReportOrderDetailDto> GetOrderDetail(int orderId)
        {
            // Service total is the order's percentage of the items flagged for service.
            var detail = await _dbContext.Orders.AsNoTracking()
                .Where(x => x.Id == orderId)
                .Select(x => new ReportOrderDetailDto
                {
                    Id = x.Id,
                    SyncId = x.SyncId,
                    Restored = x.Restored,
                    ExternalName = x.ExternalName,
                    ExternalOrderId = x.ExternalOrderId,
                    WaiterPercent = x.WaiterPercent,
                    WorkerCreatedPercent = x.WorkerCreatedPercent,
                    WorkerClosedPercent = x.WorkerClosedPercent,
                    CourierName = x.CourierId != null ? x.Courier.Name : null,
                    CustomerName = x.CustomerId != null ? x.Customer.FIO : null,
                    CustomerPhoneNumber = x.CustomerId != null ? x.Customer.PhoneNumber : null,
                    CustomerAddress = x.CustomerAddressId != null ? x.CustomerAddress.Address : null,
                    DeliverStart = x.DeliverStart,
                    DeliverEnd = x.DeliverEnd,
                    DeliveryPriceIncluded = x.DeliveryPriceIncluded,
                    DeliverPrice = x.DeliverPrice,
                    VCRSale = x.VCRSale != null
                        ? new OrderVCRSaleReportDto
                        {
                            FiscalSign = x.VCRSale.FiscalSign, TerminalId = x.VCRSale.TerminalId, DateTime = x.VCRSale.DateTime,
                            QrPath = x.VCRSale.QrPath, QrCodeURL = x.VCRSale.QrCodeURL, RecipeNumber = x.VCRSale.RecipeNumber
                        }
                        : null,
                    // The service item's and its intervals' projection of GetServiceItemDetailed.
                    ServiceItem = x.ServiceItem != null
                        ? new OrderServiceItemReportDto
                        {
                            Cost = x.ServiceItem.Cost, ElapsedTime = x.ServiceItem.ElapsedTime, TimeLimit = x.ServiceItem.TimeLimit,
                            MinimumDuration = x.ServiceItem.MinimumDuration, CreatedAt = x.ServiceItem.CreatedAt,
                            WorkerStartedName = x.ServiceItem.WorkerStarted.Name,
                            WorkerStoppedName = x.ServiceItem.WorkerStoppedId.HasValue ? x.ServiceItem.WorkerStopped.Name : null,
                            UseServicePercentage = x.ServiceItem.UseServicePercentage
                        }
                        : null,
                    ServiceTitle = x.ServiceItem != null ? x.ServiceItem.Service.Title : null,
                    ServiceItemId = x.ServiceItem != null ? x.ServiceItem.Id : 0,
                    IsServiceItemCanceled = x.ServiceItem != null && x.ServiceItem.IsCanceled,
                    Intervals = x.ServiceItem != null
                        ? x.ServiceItem.Intervals.Select(i => new ServiceItemIntervalDto
                        {
                            Id = i.Id, StartedAt = i.StartedAt, CompletedAt = i.CompletedAt, Cost = i.Cost, Price = i.Price,
                            ModificationPrice = i.ModificationPrice, ModificationTitle = i.TariffModification == null ? null : i.TariffModification.Title,
                            ElapsedTime = i.ElapsedTime, TariffId = i.TariffId, TariffTitle = i.Tariff.Title, IsCanceled = i.IsCanceled,
                            CanceledWorkerName = i.CanceledWorkerId.HasValue ? i.CanceledWorker.Name : null, CanceledAt = i.CanceledAt
                        }).ToList()
                        : null,
                    CreatedFromTerminal = x.CreatedTerminalId != null
                        ? new OrderTerminalDto { TerminalName = x.CreatedTerminal.Title, TerminalShortName = x.CreatedTerminal.DisplayShortName,
                            OSFamily = x.CreatedTerminal.OSFamily, OSVersion = x.CreatedTerminal.OSVersion, DeviceName = x.CreatedTerminal.DeviceName }
                        : null,
                    LastUpdatedFromTerminal = x.LastUpdatedTerminalId != null
                        ? new OrderTerminalDto { TerminalName = x.LastUpdatedTerminal.Title, TerminalShortName = x.LastUpdatedTerminal.DisplayShortName,
                            OSFamily = x.LastUpdatedTerminal.OSFamily, OSVersion = x.LastUpdatedTerminal.OSVersion, DeviceName = x.LastUpdatedTerminal.DeviceName }
                        : null,
                    ReturnDto = _dbContext.OrderReturns.Where(r => r.OrderId == x.Id && r.Status != OrderReturnStatus.Canceled)
                        .Select(r => new OrderDetailOrderReturnDto { Id = r.Id, ReturnAmount = r.OrderReturnLines.Sum(l => l.Amount) }).FirstOrDefault(),
                    Noor = x.DeliveryDetail != null && x.DeliveryDetail.AggregatorType == DeliveryAggregatorType.Noor
                        ? new NoorReportDto { Stage = (NoorStage)x.DeliveryDetail.Stage, NoorOrderId = x.DeliveryDetail.ExternalOrderId,
                            NoorDisplayId = x.DeliveryDetail.ExternalDisplayId }
                        : null,
                    UnionedTablesIdJson = x.UnionedTablesIdList,
                    Total = x.Total,
                    ItemTotal = x.ItemTotal,
                    TotalDiscount = x.TotalDiscount,
                    DiscountPercent = x.DiscountPercent,
                    DiscountAmount = x.DiscountAmount,
                    LoyaltyDiscount = x.LoyaltyDiscount,
                    OrderNumber = x.OrderNumber,
                    WaiterName = x.WaiterId != null ? x.Waiter.Name : null,
                    Table = x.TableModelId != null ? x.TableModel.Title : null,
                    Hall = x.TableModelId != null ? x.TableModel.Hall.Title : null,
                    ServicePercentage = x.ServicePercentage,
                    ServiceTotal = x.OrderItems.Where(i => i.UseInServicePercentage).Sum(i => i.Total) * x.ServicePercentage / 100,
                    ServiceItemCost = x.ServiceItemCost,
                    CompId = x.CompId,
                    Change = x.Change,
                    CreatedWorkerFIO = _dbContext.Workers.Where(w => w.Id == x.WorkerCreateId).Select(w => w.Name).FirstOrDefault(),
                    ClosedWorkerFIO = _dbContext.Workers.Where(w => w.Id == x.WorkerCloseId).Select(w => w.Name).FirstOrDefault(),
                    Canceled = x.IsCanceled,
                    CancelReason = x.CancelReasonId != null
                        ? new CancelReasonInOrderDto
                        {
                            Id = x.CancelReason.Id,
                            ReasonName = x.CancelReason.Title,
                            Comment = x.CancelComment,
                            WithWriteoff = x.ShouldWriteOffStock
                        }
                        : null,
                    Created = x.Created,
                    Closed = x.Closed,
                    IsCallCenter = x.ExternalOrder == ExternalOrderType.CallCenter,
                    IsFiskal = x.SendedToTax,
                    OrderType = x.OrderType,
                    HasDebt = x.OrderDebt != null,
                    DebtAmount = x.OrderDebt != null ? x.OrderDebt.Amount : 0,
                    PayedDebtAmount = x.OrderDebt != null ? x.OrderDebt.PayedOrderDebts.Sum(p => p.Amount) : 0,
                    Debt = x.OrderDebt != null
                        ? new OrderDebtReportDto
                        {
                            Amount = x.OrderDebt.Amount,
                            Created = x.OrderDebt.Created,
                            DueDate = x.OrderDebt.DueDate,
                            FullyPaid = x.OrderDebt.FullyPaid,
                            Comment = x.OrderDebt.Comment,
                            CustomerName = x.OrderDebt.Customer.FIO,
                            CustomerPhoneNumber = x.OrderDebt.Customer.PhoneNumber,
                            WorkerName = x.OrderDebt.Worker.Name,
                            Payments = x.OrderDebt.PayedOrderDebts.Select(p => new OrderDebtPaymentReportDto
                            {
                                Created = p.Created,
                                PaymentMethodTitle = p.PaymentMethod.Title,
                                WorkerName = p.Worker.Name,
                                Amount = p.Amount
                            }).ToList()
                        }
                        : null,
                    PreOrder = x.PreOrder != null,
                    WorkerShiftId = x.WorkerShiftId,
                    Comment = x.Comment,
                    HasService = x.HasService,
                    GuestCount = x.GuestCount,
                    IsUnioned = x.IsUnioned,
                    OrderItems = x.OrderItems.Select(i => new OrderItemReportDto
                    {
                        Id = i.Id,
                        GuestIdentity = i.GuestIdentity,
                        SelfPrice = i.SelfPrice,
                        ProductTitle = i.Product.Title,
                        Count = i.Count,
                        Price = i.Price,
                        Total = i.Total,
                        WorkerFIO = i.WorkerId != null ? i.Worker.Name : null,
                        IsTakeAway = i.IsTakeAway,
                        UsedInServicePercentage = i.UseInServicePercentage,
                        Created = i.Created,
                        CreatedFromTerminal = i.CreatedTerminalId != null
                            ? new OrderTerminalDto { TerminalName = i.CreatedTerminal.Title, TerminalShortName = i.CreatedTerminal.DisplayShortName,
                                OSFamily = i.CreatedTerminal.OSFamily, OSVersion = i.CreatedTerminal.OSVersion, DeviceName = i.CreatedTerminal.DeviceName }
                            : null,
                        LastUpdatedFromTerminal = i.LastUpdatedTerminalId != null
                            ? new OrderTerminalDto { TerminalName = i.LastUpdatedTerminal.Title, TerminalShortName = i.LastUpdatedTerminal.DisplayShortName,
                                OSFamily = i.LastUpdatedTerminal.OSFamily, OSVersion = i.LastUpdatedTerminal.OSVersion, DeviceName = i.LastUpdatedTerminal.DeviceName }
                            : null,
                        Modifiers = i.OrderItemModifiers.Select(m => new OrderItemModifierReportDto
                        {
                            ModifierId = m.ModifierProductId,
                            Title = m.ModifierProduct.Title,
                            Amount = m.Amount,
                            Price = m.Price,
                            Total = m.Total
                        }).ToList()
                    }).ToList(),
                    Payments = x.OrderPayments.Select(p => new PaymentAmountAndType(p.PaymentMethod.Type, p.PaymentMethod.Title,
                        p.PaymentMethodId, p.PaymentAmount)).ToList(),
                    DebtPayments = x.OrderDebt != null
                        ? x.OrderDebt.PayedOrderDebts.Select(p => new PaymentAmountAndType(p.PaymentMethod.Type, p.PaymentMethod.Title,
                            p.PaymentMethodId, p.Amount)).ToList()
                        : null
                })
                .FirstOrDefaultAsync();
            // A missing order stops here, before the follow-up queries. Those append removed items
            // after the live ones, so ServiceTotal, computed from live items only, never includes
            // them. A removed row takes Created from its removal date and leaves SelfPrice, its
            // terminals and UsedInServicePercentage at their defaults.
            if (detail == null)
            {
                return null;
            }

            // The items removed from the order (in every removed state, as the canceled report reads
            // them) with their cancel reason; the pre-order's paid prepayments; the titles of the
            // tables united with it.
            detail.OrderItems = detail.OrderItems.Concat(await _dbContext.RemovedOrderItems.AsNoTracking()
                .Where(i => i.OrderId == orderId)
                .Select(i => new OrderItemReportDto
                {
                    Id = i.Id, GuestIdentity = i.GuestIdentity, ProductTitle = i.Product.Title, Count = i.Count, Price = i.Price, Total = i.Total,
                    WorkerFIO = i.WorkerId != null ? i.Worker.Name : null, IsRemoved = true, IsTakeAway = i.IsTakeAway, Created = i.RemovedDate,
                    CancelReason = i.CancelReasonId != null
                        ? new CancelReasonInOrderDto { Id = i.CancelReason.Id, ReasonName = i.CancelReason.Title, Comment = i.CancelComment,
                            WithWriteoff = i.ShouldWriteOffStock }
                        : null,
                    Modifiers = i.RemovedOrderItemModifiers.Select(m => new OrderItemModifierReportDto
                    {
                        ModifierId = m.ModifierProductId, Title = m.ModifierProduct.Title, Amount = m.Amount, Price = m.Price, Total = m.Total
                    }).ToList()
                })
                .ToListAsync()).ToList();
            // PreOrder was projected as a bool for whether a pre-order is linked. Only then is
            // GetOrderPreorderPrepayments called, so a plain order gets null rather than an empty
            // list.
            detail.PreOrderPrePayments = detail.PreOrder ? await _dbContext.GetOrderPreorderPrepayments(orderId) : null;
            // The JSON is read only for a unioned order with non-blank text; otherwise
            // UnionedTablesTitle keeps its default.
            if (detail.IsUnioned && !string.IsNullOrWhiteSpace(detail.UnionedTablesIdJson))
            {
                // Example: the text "[3,7]" gives the list 3, 7. Text that is not a JSON array of
                // integers makes Deserialize throw a JsonException.
                var tablesId = System.Text.Json.JsonSerializer.Deserialize<List<int>>(detail.UnionedTablesIdJson);
                // Contains on the in-memory list becomes an IN test in the database. Titles
                // therefore come back in database order rather than JSON order, and ids with no
                // matching table are skipped.
                detail.UnionedTablesTitle = await _dbContext.Tables.Where(t => tablesId.Contains(t.Id)).Select(t => t.Title).ToListAsync();
            }

            return detail;
        }
    }
}
