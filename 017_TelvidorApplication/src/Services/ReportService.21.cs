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

            var models = new List<ProductCoefficientReportModel>();
            foreach (var worker in products.GroupBy(x => x.WorkerId))
            {
                // Orders are counted over all the worker's items, so every product row of the worker
                // carries the same order count.
                var ordersCount = worker.GroupBy(t => t.OrderId).Count();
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

            return models;
        }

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

        public async Task<ReportOrderDetailDto> GetOrderDetail(int orderId)
        {
            // Service total is the order's percentage of the items flagged for service.
            return await _dbContext.Orders.AsNoTracking()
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
                        p.PaymentMethodId, p.PaymentAmount)).ToList()
                })
                .FirstOrDefaultAsync();
        }
    }
}
