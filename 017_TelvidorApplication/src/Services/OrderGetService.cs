using TelviDor.Domain.Entities.Common;
using Evnovik.Integration.Qrchik;
using Evnovik.Integration.Qrchik.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domain = TelviDor.Domain;

namespace Telvidor.Application.Services
{
    /// <summary>
    /// Read-side service for orders: the order card with removed and prepaid items, tables waiting
    /// to be freed, kitchen display positions and online payment details. Image paths are turned
    /// into absolute URLs from the current request, so every method needs a live HttpContext.
    /// </summary>
    public class OrderGetService :
        IOrderGetService
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IQrchikApiService _qrchikApiService;

        public OrderGetService(
            TelviDorDbContext dbContext,
            IHttpContextAccessor httpContextAccessor,
            IQrchikApiService qrchikApiService)
        {
            _dbContext = dbContext;
            _httpContextAccessor = httpContextAccessor;
            _qrchikApiService = qrchikApiService;
        }

#if false // another version of this read (kitchen stop lists, pre-order payment items, image urls of another program); rebuilt below on this program's order
        /// <summary>
        /// Returns null when no order has this id. Only removed items in the Printed state are
        /// attached, and OrderWithRemovedOrderItems is always replaced by an empty list.
        /// </summary>
        public async Task<OrderWithRemovedOrderItemDto> GetOrderById(int id)
        {
            var order = await _dbContext.Orders
                .Where(x => x.Id == id)
                .ProjectToType<OrderWithRemovedOrderItemDto>()
                .FirstOrDefaultAsync();

            if (order == default)
            {
                return default;
            }

            // Only removed items already in the Printed state are shown with the order; items in
            // other removed states are left out here.
            var removedItems = await _dbContext.RemovedOrderItems
                .Where(x => x.OrderId == id)
                .Where(x => (int)x.RemovedState == (int)TelviDor.Domain.Enumerations.RemovedOrderItemState.Printed)
                .ProjectToType<RemovedOrderItemDto>()
                .ToListAsync();

            // One set of product ids covers both current and removed items, so products are loaded
            // in a single query. Ids that appear in both lists are kept only once.
            var allProductsId = order.OrderItems.Select(x => x.ProductId).Concat(removedItems.Select(x => x.ProductId)).ToHashSet();

            // A prepaid line is included only if at least one of its payments reached Success, and
            // only those successful payments count: the sum adds them up, and receipt fields come
            // from the earliest of them by MakedAt.
            var prePaymentProducts = await _dbContext.PreOrderPrePaymentOrderItems
                .Where(x => x.OrderId == id
                    && x.PreOrderPayments.Any(xx => xx.State == Domain.Enumerations.PreOrderPrePaymentState.Success))
                .Select(x => new PreOrderPrePaymentGetDto
                {
                    ProductId = x.ProductId,
                    Count = x.Count,
                    PreOrderPrePaymentId = x.PreOrderId,
                    PrePaymentSum = x.PreOrderPayments.Where(xx => xx.State == Domain.Enumerations.PreOrderPrePaymentState.Success).Sum(xx => xx.Sum),
                    PrePaymentAt = x.PreOrderPayments.Where(t => t.State == Domain.Enumerations.PreOrderPrePaymentState.Success).OrderBy(t => t.MakedAt).FirstOrDefault().MakedAt,
                    RecieptFn = x.PreOrderPayments.Where(t => t.State == Domain.Enumerations.PreOrderPrePaymentState.Success).OrderBy(t => t.MakedAt).FirstOrDefault().RecieptFN,
                    RecieptLink = x.PreOrderPayments.Where(t => t.State == Domain.Enumerations.PreOrderPrePaymentState.Success).OrderBy(t => t.MakedAt).FirstOrDefault().RecieptLink,
                    RecieptFDSeq = x.PreOrderPayments.Where(t => t.State == Domain.Enumerations.PreOrderPrePaymentState.Success).OrderBy(t => t.MakedAt).FirstOrDefault().RecieptFDSeq,
                    RemovedState = 2,
                })
                .ToListAsync();

            // Lookup for the checks that follow. A product id that is not found leaves the
            // stop-list fields and, for prepaid lines, the title and VAT at their defaults.
            var products = await _dbContext.Products.Where(x => allProductsId.Contains(x.Id))
                                  .ToDictionaryAsync(t => t.Id);
            // This stays an IQueryable with no ToList, so each checkStopList call sends its own
            // query. An order with 10 items and 3 prepaid lines makes up to 13 round trips.
            var stopListProduct = _dbContext.KitchenStopLists.Where(x => x.OrderId == id)
                                    .Select(x => new ProductStopListDto
                                    {
                                        Since = x.Since,
                                        ProductId = x.ProductId
                                    });

            order.OrderItems.ForEach(x =>
            {
                // HasImage must be worked out before the next line overwrites Image. Once Image
                // has the scheme and host in front, it is never empty.
                x.HasImage = !string.IsNullOrWhiteSpace(x.Image);
                x.Image = string.Format("{0}://{1}{2}", _httpContextAccessor.HttpContext.Request.Scheme, _httpContextAccessor.HttpContext.Request.Host, x.Image);
                if (products.ContainsKey(x.ProductId))
                {
                    var state = checkStopList(x.ProductId, stopListProduct);
                    x.IsStopList = state.state;
                    x.SinceStopList = state.since;
                }
            });

            removedItems.ForEach(x =>
            {
                x.HasImage = !string.IsNullOrWhiteSpace(x.Image);
                // The same ordering as for current items applies: HasImage first, then the
                // prefixed URL.
                x.Image = string.Format("{0}://{1}{2}", _httpContextAccessor.HttpContext.Request.Scheme, _httpContextAccessor.HttpContext.Request.Host, x.Image);
                if (products.ContainsKey(x.ProductId))
                {
                    var state = checkStopList(x.ProductId, stopListProduct);
                    x.IsStopList = state.state;
                    x.SinceStopList = state.since;
                }
            });

            // Prepaid lines carry no image. Their title and VAT come from the product, so they are
            // filled in only when the product was found.
            prePaymentProducts.ForEach(x =>
            {
                if (products.ContainsKey(x.ProductId))
                {
                    x.ProductTitle = products[x.ProductId].Title;
                    var state = checkStopList(x.ProductId, stopListProduct);
                    x.IsStopList = state.state;
                    x.SinceStopList = state.since;
                    x.VatPercent = products[x.ProductId].VATValue;
                }
            });

            order.PreOrderPrePaymentGetDto = prePaymentProducts;
            order.OrderWithRemovedOrderItems = new List<OrderWithRemovedOrderItemDto>();
            order.RemovedOrderItems = removedItems;
            return order;

            // A product counts as stopped for this order if any stop-list row exists for it. When
            // there are several rows, the Since of whichever row comes first is returned. When
            // there is no row, the result is (false, default DateTime).
            static (bool state, DateTime since) checkStopList(int productId, IQueryable<ProductStopListDto> kitchenStopLists)
            {
                var product = kitchenStopLists.FirstOrDefault(x => x.ProductId == productId);
                if (product == default)
                {
                    return (false, default);
                }
                return (true, product.Since);
            }
        }
#endif
        public async Task<OrderWithRemovedOrderItemDto> GetOrderById(int id)
        {
            var order = await _dbContext.Orders
                .Where(x => x.Id == id)
                .Select(o => new OrderWithRemovedOrderItemDto
                {
                    OrderId = o.Id,
                    Total = o.ItemTotal,
                    PayedTotal = o.Total,
                    TotalDiscount = o.TotalDiscount,
                    Change = o.Change,
                    ServicePercentage = o.ServicePercentage,
                    Created = o.Created,
                    TableModelId = o.TableModelId,
                    DiscountPercent = o.DiscountPercent,
                    DiscountAmount = o.DiscountAmount,
                    LoyaltyDiscount = o.LoyaltyDiscount,
                    Comment = o.Comment,
                    OrderNumber = o.OrderNumber,
                    GuestCount = o.GuestCount,
                    ArticulId = o.ArticulId,
                    FoodPointId = o.FoodPointId,
                    SendedToTax = o.SendedToTax,
                    DeliverPrice = o.DeliverPrice,
                    IncludeDeliverPrice = o.DeliveryPriceIncluded,
                    CustomerAddress = o.CustomerAddress.Address,
                    CustomerPhoneNumber = o.Customer.PhoneNumber,
                    ToTheDoor = o.ToTheDoor,
                    CustomerId = o.CustomerId,
                    CustomerAddressId = o.CustomerAddressId,
                    ProductGroupId = o.ProductGroupId,
                    WorkerShiftId = o.WorkerShiftId,
                    TableTitle = o.TableModel.Title,
                    Printed = o.ChequePrinted,
                    IsOnlineOrder = o.OnlineOrderId != null,
                    IsKiosk = (o.OrderType & Domain.Entities.OrderType.KioskOrder) == Domain.Entities.OrderType.KioskOrder,
                    Restored = o.Restored,
                    IsYandexOrder = o.ExternalOrder == Domain.Enumerations.ExternalOrderType.Yandex,
                    AppropriateShiftClosed = o.WorkerShiftId != null && o.WorkerShift.Closed != DateTime.MinValue,
                    IsSplitted = o.ParentOrderId != null,
                    IsUnioned = o.IsUnioned,
                    WaiterId = o.WaiterId ?? 0,
                    WaiterName = o.Waiter.Name,
                    ExternalPaymentStatus = o.ExternalPaymentStatus,
                    OrderType = o.OrderType,
                    OrderItems = o.OrderItems.Select(x => new OrderItemDto
                    {
                        Id = x.Id,
                        Created = x.Created,
                        UseInServicePercentage = x.UseInServicePercentage,
                        IsTakeAway = x.IsTakeAway,
                        OrderId = x.OrderId,
                        Price = x.Price,
                        Count = x.Count,
                        Total = x.Total,
                        GroupNumber = x.GroupNumber,
                        WorkerId = x.WorkerId,
                        WorkerName = x.Worker.Name,
                        ProductId = x.ProductId,
                        GuestIdentity = x.GuestIdentity,
                        Labels = x.Labels,
                        Comment = x.Comment
                    }).ToList(),
                    // Only removed items already in the Printed state are shown with the order.
                    RemovedOrderItems = o.RemovedOrderItems
                        .Where(x => x.RemovedState == TelviDor.Domain.Enumerations.RemovedOrderItemState.Printed)
                        .Select(x => new OrderItemDto
                        {
                            Id = x.Id,
                            Created = x.RemovedDate,
                            IsTakeAway = x.IsTakeAway,
                            OrderId = x.OrderId,
                            Price = x.Price,
                            Count = x.Count,
                            Total = x.Total,
                            GroupNumber = x.GroupNumber,
                            WorkerId = x.WorkerId,
                            WorkerName = x.Worker.Name,
                            ProductId = x.ProductId,
                            GuestIdentity = x.GuestIdentity,
                            Labels = x.Labels,
                            Comment = x.Comment
                        }).ToList(),
                    Payments = o.OrderPayments.Select(payment => new PaymentOrderDto(payment.Id, payment.OrderId, payment.IsPrepay,
                        payment.PaymentMethod.Type, payment.PaymentAmount, payment.PaymentMethodId, payment.PaymentMethod.Title,
                        payment.PaymentMethod.GuidId)).ToList()
                })
                .AsNoTracking()
                .FirstOrDefaultAsync();

            // Returns null when no order has this id.
            if (order == default)
            {
                return default;
            }

            order.PreOrderPayments = await _dbContext.GetOrderPreorderPrepayments(id);
            order.Service = await _dbContext.GetOrderServiceItem(id);
            return order;
        }

        /// <summary>
        /// Only hall orders with a table assigned that are flagged as waiting for the table to be
        /// freed. Deleted tables are still returned, marked by IsTableDeleted.
        /// </summary>
        public async Task<IEnumerable<AwatingTableDto>> GetAwaitingTables()
        {
            return await _dbContext.Orders
                        .Where(t => t.AwaitingEmptyTable
                            && t.OrderType == Domain.Entities.OrderType.Halll1
                            && t.TableModelId.HasValue)
                        .Select(t => new AwatingTableDto
                        {
                            TableId = t.TableModelId.Value,
                            Table = t.TableModel.Title,
                            CreatedAt = t.Created,
                            ExternalName = string.IsNullOrWhiteSpace(t.ExternalName) ? t.ExternalOrder.ToString() : t.ExternalName,
                            Hall = t.TableModel.Hall.Title,
                            OrderId = t.Id,
                            Total = t.Total,
                            IsTableDeleted = t.TableModel.IsDeleted
                        }).ToListAsync();
        }

        /// <summary>
        /// Splits the single order into one OrderedProductDto per GroupNumber, and each DTO holds
        /// that group's non-ready items. If no order has this id, orders is null and the loop below
        /// throws.
        /// </summary>
        public async Task<IEnumerable<OrderedProductDto>> GetGetUIKitchenPositionsByOrderId(int orderId)
        {
            var orders = await _dbContext.Orders
                .Where(order => order.Id == orderId)
                .Select(order => new OrderedProductDto
                {
                    Created = order.Created
                    ,
                    OrderNumber = order.OrderNumber
                    ,
                    OrderId = order.Id,
                    OrderType = order.OrderType,
                    Total = order.Total,
                    IsYandex = order.ExternalOrder == Domain.Enumerations.ExternalOrderType.Yandex,
                    TableNumber = order.TableModelId.HasValue ? order.TableModel.Title : string.Empty
                    ,
                    KitchenComment = order.OrderComments.OrderByDescending(f => f).Where(f => f.CommentType == Domain.Entities.OrderCommentType.Повару).Select(f => f.Content).FirstOrDefault()
                    ,
                    NewCreatedItems = order.OrderItems.Where(oi => oi.OrderItemState != Domain.Entities.Common.OrderItemState.Готов).Select(oi => new OrderedProductItemDto()
                    {
                        Count = oi.Count,
                        Created = oi.Created,
                        GroupNumber = oi.GroupNumber,
                        OrderId = oi.OrderId,
                        OrderItemId = oi.Id,
                        State = oi.OrderItemState,
                        ProductTitle = oi.Product.Title,
                        ProductId = oi.ProductId,
                        Comment = oi.Comment
                    })
                }).FirstOrDefaultAsync();

            var result = new List<OrderedProductDto>();

            // An order with no unfinished items produces an empty result. Comment, HasImage and
            // Image are not copied into the regrouped items, so they are dropped here.
            foreach (var group in orders.NewCreatedItems.GroupBy(x => x.GroupNumber))
            {
                var newList = group.Select(g =>
                    new OrderedProductItemDto
                    {
                        ProductId = g.ProductId,
                        Count = g.Count,
                        Created = g.Created,
                        GroupNumber = g.GroupNumber,
                        HasImage = g.HasImage,
                        Image = g.Image,
                        OrderId = g.OrderId,
                        OrderItemId = g.OrderItemId,
                        ProductTitle = g.ProductTitle,
                        State = g.State,
                    });

                result.Add(new OrderedProductDto
                {
                    Created = orders.Created,
                    OrderNumber = orders.OrderNumber,
                    OrderId = orders.OrderId,
                    NewCreatedItems = newList,
                    KitchenComment = orders.KitchenComment,
                    OrderType = orders.OrderType,
                    TableNumber = orders.TableNumber,
                    IsYandex = orders.IsYandex
                });
            }

            return result;
        }

        /// <summary>
        /// Builds the kitchen screen for the given products from items created, removed or closed
        /// in the last lastNMinutes. With readyState it shows ready items, printed removals and
        /// items of cancelled orders. Without it, it shows pending items and deleted removals.
        /// Staff meals are added in both cases.
        /// </summary>
        public async Task<IEnumerable<OrderedProductDto>> GetUIKitchenPositions(IEnumerable<int> productId, bool readyState, int lastNMinutes)
        {
            var newCreatedItems = default(List<OrderedProductItemDto>);
            var workersDic = default(Dictionary<int, string>);
            var removedOrderItems = default(List<OrderedProductItemDto>);
            var removedOrderManualItems = default(IEnumerable<OrderedProductItemDto>);
            var removedOrderItemsIds = default(IEnumerable<int>);
            var removedOrderManualItemsIds = default(IEnumerable<int>);
            var ordersIdList = default(HashSet<int>);
            var request = _httpContextAccessor.HttpContext.Request;
            var commentsIds = default(Dictionary<int, string>);

            // Uses local time, so the window moves with the server clock. For lastNMinutes = 30
            // and a current time of 12:00, the cutoff is 11:30.
            var nMinutesBefore = DateTime.Now.AddMinutes(-lastNMinutes);
            newCreatedItems = await _dbContext.OrderItems
                         .OnlyPayed()
                         .Where(x => x.Created >= nMinutesBefore)
                         .WhereIf(readyState, f => f.OrderItemState == Domain.Entities.Common.OrderItemState.Готов)
                         .WhereIf(!readyState, x => x.OrderItemState != Domain.Entities.Common.OrderItemState.Готов)
                         .Where(x => productId.Contains(x.ProductId))
                         .Select(z => new OrderedProductItemDto()
                         {
                             OrderId = z.OrderId,
                             Created = z.Created,
                             Count = z.Count,
                             OrderItemId = z.Id,
                             ProductId = z.ProductId,
                             ProductTitle = z.Product.Title,
                             State = z.OrderItemState,
                             GroupNumber = z.GroupNumber,
                             Comment = z.Comment
                         })
                         .ToListAsync();

            workersDic = await _dbContext.Workers.Where(t => !t.IsDeleted).Select(t => new
            {
                t.Name,
                t.Id,
            }).ToDictionaryAsync(t => t.Id, t => t.Name);

            // Empty by default so the Distinct and grouping below also work when readyState is
            // false.
            removedOrderManualItems = Enumerable.Empty<OrderedProductItemDto>();

            if (readyState)
            {
                // Items of cancelled orders are chosen by the order's Closed time, not by the
                // item's creation time, and are reported as Ready with the closing time as
                // Created.
                removedOrderManualItems = await _dbContext.OrderItems.Where(t => t.Order.IsCanceled)
                                                        .Where(x => x.Order.Closed >= nMinutesBefore)
                                                        .Where(x => productId.Contains(x.ProductId))
                                                        .Select(z => new OrderedProductItemDto()
                                                        {
                                                            OrderId = z.OrderId,
                                                            Created = z.Order.Closed,
                                                            Count = z.Count,
                                                            OrderItemId = z.Id,
                                                            ProductId = z.ProductId,
                                                            ProductTitle = z.Product.Title,
                                                            State = Domain.Entities.Common.OrderItemState.Готов,
                                                            GroupNumber = z.GroupNumber,
                                                            Comment = z.Comment
                                                        })
                                                        .ToListAsync();
            }
            removedOrderItems = await _dbContext.RemovedOrderItems
                            .Where(x => x.RemovedDate >= nMinutesBefore)
                            .Where(x => productId.Contains(x.ProductId))
                            .WhereIf(readyState, t => (int)t.RemovedState == (int)Domain.Enumerations.RemovedOrderItemState.Printed)
                            .WhereIf(!readyState, t => (int)t.RemovedState == (int)Domain.Enumerations.RemovedOrderItemState.Deleted)
                            .Select(t => new OrderedProductItemDto()
                            {
                                RemovedState = t.RemovedState,
                                Comment = t.Comment,
                                Count = t.Count,
                                Created = t.RemovedDate,
                                GroupNumber = t.GroupNumber,
                                OrderId = t.OrderId,
                                OrderItemId = t.Id,
                                ProductTitle = t.Product.Title,
                                ProductId = t.ProductId,
                                State = t.OrderItemState,
                            })
                            .ToListAsync();
            // These Distinct sequences are lazy. They are evaluated again on every use, including
            // once per group in the Where filter further down.
            removedOrderManualItemsIds = removedOrderManualItems.Select(t => t.OrderId).Distinct();
            removedOrderItemsIds = removedOrderItems.Select(t => t.OrderId).Distinct();
            // Every order referenced by any of the three lists must be in ordersIdList. Otherwise
            // the dictionary lookups newCreatedOrders[...] below throw KeyNotFoundException.
            ordersIdList = newCreatedItems.GroupBy(f => f.OrderId).Select(f => f.Key)
                .Concat(removedOrderItemsIds).Concat(removedOrderManualItemsIds).Distinct().ToHashSet();

            var commentsCollection = await _dbContext.OrderComments
                .Where(t => ordersIdList.Contains(t.OrderId)
                    && t.Content != null)
                .Where(t => t.CommentType == Domain.Entities.OrderCommentType.Повару).ToListAsync();
            var commentsGroup = commentsCollection.GroupBy(t => t.OrderId);
            // Only the newest non-null kitchen comment per order is kept.
            commentsIds = commentsGroup.ToDictionary(g => g.Key, g => g.OrderByDescending(c => c.Created).Select(t => t.Content).FirstOrDefault());

            var newCreatedOrders = await _dbContext.Orders.Select(order =>
                                                                new
                                                                {
                                                                    order.OrderType,
                                                                    order.Created,
                                                                    order.Closed,
                                                                    order.OrderNumber,
                                                                    order.Id,
                                                                    order.TableModelId,
                                                                    order.WaiterId,
                                                                    order.WorkerCreateId,
                                                                    IsYandex = order.ExternalOrder == Domain.Enumerations.ExternalOrderType.Yandex,
                                                                    TableTitle = order.TableModelId.HasValue ? order.TableModel.Title : string.Empty
                                                                }).Where(order => ordersIdList.Contains(order.Id)).ToDictionaryAsync(t => t.Id);
            var result = new List<OrderedProductDto>();

            // Orders that have cancelled-order items are skipped here so the same order does not
            // appear both as new and as cancelled.
            foreach (var item in newCreatedItems.GroupBy(x => x.OrderId)
                .Where(t => !removedOrderManualItemsIds.Contains(t.Key)))
            {
                // The loaded items carry no Image, so HasImage stays false and Image stays null in
                // the lists built below.
                var con = newCreatedOrders[item.Key];
                var newList = new List<OrderedProductItemDto>();

                foreach (var group in item.GroupBy(x => x.GroupNumber))
                {
                    newList.AddRange(group.Select(g => new OrderedProductItemDto
                    {
                        HasImage = !string.IsNullOrWhiteSpace(g.Image),
                        Count = g.Count,
                        GroupNumber = g.GroupNumber,
                        Created = g.Created,
                        Image = !string.IsNullOrWhiteSpace(g.Image) ? string.Format("{0}://{1}{2}", request.Scheme, request.Host, g.Image) : null,
                        OrderId = g.OrderId,
                        OrderItemId = g.OrderItemId,
                        ProductId = g.ProductId,
                        ProductTitle = g.ProductTitle,
                        State = g.State,
                        Comment = g.Comment,
                        RemovedState = g.RemovedState
                    }).ToList());
                }

                var com = string.Empty;
                if (commentsIds.ContainsKey(con.Id))
                {
                    com = commentsIds[con.Id];
                }

                // The waiter takes priority. When WaiterId is null or 0, the creator is used
                // instead, and 0 finds no name. Deleted workers were left out of workersDic, so
                // their name comes back null.
                var workerId = (con.WaiterId ?? 0) > 0 ? con.WaiterId ?? 0 : con.WorkerCreateId ?? 0;
                result.Add(new OrderedProductDto
                {
                    Created = con.Created,
                    OrderNumber = con.OrderNumber,
                    OrderId = con.Id,
                    NewCreatedItems = newList,
                    KitchenComment = com,
                    OrderType = con.OrderType,
                    TableNumber = con.TableTitle,
                    IsYandex = con.IsYandex,
                    WorkerFIO = workersDic.TryGetValue(workerId, out var workerFIO) ? workerFIO : null
                });

            }
            // Removed items get their own card per order, held in RemovedOrderItems instead of
            // NewCreatedItems. No worker name and no ClosedAt are set.
            foreach (var item in removedOrderItems
                .GroupBy(x => x.OrderId))
            {
                var con = newCreatedOrders[item.Key];
                var newList = new List<OrderedProductItemDto>();

                foreach (var group in item.GroupBy(x => x.GroupNumber))
                {
                    newList.AddRange(
                        group.Select(g => new OrderedProductItemDto
                        {
                            HasImage = !string.IsNullOrWhiteSpace(g.Image),
                            Count = g.Count,
                            GroupNumber = g.GroupNumber,
                            Created = g.Created,
                            Image = !string.IsNullOrWhiteSpace(g.Image) ? string.Format("{0}://{1}{2}", request.Scheme, request.Host, g.Image) : null,
                            OrderId = g.OrderId,
                            OrderItemId = g.OrderItemId,
                            ProductId = g.ProductId,
                            ProductTitle = g.ProductTitle,
                            State = g.State,
                            Comment = g.Comment,
                            RemovedState = g.RemovedState
                        }));
                }

                var com = string.Empty;
                if (commentsIds.ContainsKey(con.Id))
                {
                    com = commentsIds[con.Id];
                }

                result.Add(new OrderedProductDto
                {
                    Created = con.Created,
                    OrderNumber = con.OrderNumber,
                    OrderId = con.Id,
                    RemovedOrderItems = newList,
                    KitchenComment = com,
                    OrderType = con.OrderType,
                    TableNumber = con.TableTitle,
                    IsYandex = con.IsYandex
                });
            }
            // Items of cancelled orders are shown as removed and marked Printed, and ClosedAt is
            // filled so the screen can show when the order was cancelled.
            foreach (var item in removedOrderManualItems
                .GroupBy(x => x.OrderId))
            {
                var con = newCreatedOrders[item.Key];
                var newList = new List<OrderedProductItemDto>();

                foreach (var group in item.GroupBy(x => x.GroupNumber))
                {
                    newList.AddRange(
                        group.Select(g => new OrderedProductItemDto
                        {
                            HasImage = !string.IsNullOrWhiteSpace(g.Image),
                            Count = g.Count,
                            GroupNumber = g.GroupNumber,
                            Created = g.Created,
                            Image = !string.IsNullOrWhiteSpace(g.Image) ? string.Format("{0}://{1}{2}", request.Scheme, request.Host, g.Image) : null,
                            OrderId = g.OrderId,
                            OrderItemId = g.OrderItemId,
                            ProductId = g.ProductId,
                            ProductTitle = g.ProductTitle,
                            State = g.State,
                            Comment = g.Comment,
                            RemovedState = Domain.Enumerations.RemovedOrderItemState.Printed
                        }));
                }

                var com = string.Empty;
                if (commentsIds.ContainsKey(con.Id))
                {
                    com = commentsIds[con.Id];
                }

                result.Add(new OrderedProductDto
                {
                    Created = con.Created
                    ,
                    OrderNumber = con.OrderNumber
                    ,
                    OrderId = con.Id,
                    RemovedOrderItems = newList
                    ,
                    KitchenComment = com,
                    OrderType = con.OrderType,
                    TableNumber = con.TableTitle,
                    IsYandex = con.IsYandex,
                    ClosedAt = con.Closed
                });
            }

            // Staff meals ignore readyState and the time window. All of their non-ready items are
            // always included.
            var personalOrders = await GetPersonalOrdersPosition(productId);

            // Cards are sorted newest first by order creation time. Cancelled orders also sort by
            // Created, not by ClosedAt.
            return result.Concat(personalOrders).OrderByDescending(x => x.Created);
        }

        /// <summary>
        /// Staff meals are grouped per personal order. Items of the same product are merged into
        /// one line whose Count is the sum. For 2 lines of product 5 with counts 1 and 3, the
        /// result is one line with Count 4.
        /// </summary>
        private async Task<IEnumerable<OrderedProductDto>> GetPersonalOrdersPosition(IEnumerable<int> productId)
        {
            var request = _httpContextAccessor.HttpContext.Request;
            var items = await _dbContext.WorkerPersonalOrderItems
                .Where(x => x.OrderItemState != Domain.Entities.Common.OrderItemState.Готов)
                .Where(x => x.WorkerPersonalOrder.IsCanceled == false)
                .Where(x => productId.Contains(x.ProductId))
                .Select(z => new OrderedProductItemDto()
                {
                    OrderId = z.WorkerPersonalOrderId,
                    Created = z.Created,
                    Count = z.Count,
                    OrderItemId = z.Id,
                    ProductId = z.ProductId,
                    ProductTitle = z.Product.Title,
                    State = z.OrderItemState,
                    Image = _dbContext.ProductPhotos.FirstOrDefault(f => f.ProductId == z.ProductId).PhotoPath,
                })
                .ToListAsync();

            var result = new List<OrderedProductDto>();

            foreach (var group in items.GroupBy(x => x.OrderId))
            {

                // One query per personal order. If a matching row is not found, con is null and
                // the card construction below throws.
                var con = await _dbContext.WorkerPersonalOrders.Select(z =>
                                                                new
                                                                {
                                                                    z.Created,
                                                                    z.OrderNumber,
                                                                    z.Id
                                                                }).FirstOrDefaultAsync(z => z.Id == group.Key);
                var newList = new List<OrderedProductItemDto>();

                foreach (var item in group.GroupBy(x => x.ProductId))
                {
                    // The first item of each product is changed in place and reused as the merged
                    // line. Its OrderItemId and Created belong to that first item only.
                    var first = item.First();
                    first.HasImage = !string.IsNullOrWhiteSpace(first.Image);
                    if (first.HasImage)
                    {
                        first.Image = string.Format("{0}://{1}{2}", request.Scheme, request.Host, first.Image);
                    }
                    first.Count = item.Sum(z => z.Count);
                    newList.Add(first);
                }

                result.Add(new OrderedProductDto
                {
                    Created = con.Created,
                    OrderNumber = con.OrderNumber,
                    OrderId = con.Id,
                    NewCreatedItems = newList,
                    IsPersonalWorkerOrder = true
                });
            }

            return result;
        }

        public async Task<Result<OrderPrintDto>> GetPrintOrderDto(int id)
        {
            var order = await _dbContext.Orders
                .Where(x => x.Id == id)
                .Select(o => new OrderPrintDto
                {
                    OrderId = o.Id,
                    Total = o.Total,
                    TotalDiscount = o.TotalDiscount,
                    ItemTotal = o.ItemTotal,
                    Change = o.Change,
                    ServicePercentage = o.ServicePercentage,
                    ServiceItemCost = o.ServiceItemCost,
                    CreatedAt = o.Created,
                    ClosedAt = o.Closed,
                    DiscountPercent = o.DiscountPercent,
                    DiscountAmount = o.DiscountAmount,
                    LoyaltyDiscount = o.LoyaltyDiscount,
                    Comment = o.Comment,
                    OrderNumber = o.OrderNumber,
                    IsFiskal = o.SendedToTax,
                    DeliveryPrice = o.DeliverPrice,
                    IncludeDeliverPrice = o.DeliveryPriceIncluded,
                    CustomerAddress = o.CustomerAddress.Address,
                    CustomerAddressPrintDto = o.CustomerAddressId == null ? null : new CustomerAddressPrintDto
                    {
                        Address = o.CustomerAddress.Address,
                        AddressComment = o.CustomerAddress.AddressComment,
                        FloorNumber = o.CustomerAddress.FloorNumber,
                        FlatNumber = o.CustomerAddress.FlatNumber,
                        Entrance = o.CustomerAddress.Entrance
                    },
                    CustomerPhoneNumber = o.Customer.PhoneNumber,
                    ToTheDoor = o.ToTheDoor,
                    TableTitle = o.TableModel.Title,
                    HallTitle = o.TableModel.Hall.Title,
                    TableId = o.TableModelId,
                    TableSyncId = o.TableModelId == null ? null : o.TableModel.SyncId,
                    IsKiosk = (o.OrderType & Domain.Entities.OrderType.KioskOrder) == Domain.Entities.OrderType.KioskOrder,
                    WorkerNameCreatedOrder = _dbContext.Workers.Where(w => w.Id == o.WorkerCreateId).Select(w => w.Name).FirstOrDefault(),
                    WaiterName = o.Waiter.Name,
                    IsExternalPayed = o.ExternalPaymentStatus == Domain.Enumerations.ExternalPaymentStatus.Paid,
                    IsYandex = o.ExternalOrder == Domain.Enumerations.ExternalOrderType.Yandex,
                    EatsId = o.YandexDetail.EatsId,
                    OrderType = o.OrderType,
                    OrderItems = o.OrderItems.Select(x => new OrderItemPrintDto
                    {
                        Id = x.Id,
                        IsTakeAway = x.IsTakeAway,
                        OrderId = x.OrderId,
                        Price = x.Price,
                        Count = x.Count,
                        ProductId = x.ProductId,
                        Labels = x.Labels,
                        UseInServicePercentage = x.UseInServicePercentage,
                        ProductItemDto = new ProductItemDto
                        {
                            Id = x.Product.Id,
                            Title = x.Product.Title,
                            Price = x.Product.Price,
                            ArticulId = x.Product.ArticulId,
                            UseInServicePercentage = x.Product.UseInServicePercentage,
                            UseLabel = x.Product.UseLabel,
                            IsCombo = x.Product.IsCombo,
                            Icps = x.Product.Icps,
                            PackageCode = x.Product.PackageCode,
                            PackageCodeRu = x.Product.PackageCodeRu,
                            PackageCodeUz = x.Product.PackageCodeUz,
                            BarCode = x.Product.BarCode,
                            IsCatchWeight = x.Product.IsCatchWeight,
                            OwnerType = x.Product.OwnerType
                        },
                        Modifiers = x.OrderItemModifiers.Where(m => !m.HideOnPrint).Select(m => new ModifierOrderItemPrintDto
                        {
                            ModifierId = m.ModifierProductId,
                            Name = m.ModifierProduct.Title,
                            Price = m.Price,
                            Amount = m.Amount,
                            FreeAmount = m.FreeAmount,
                            HideAmount = m.HideAmount,
                            Icps = m.ModifierProduct.Icps,
                            BarCode = m.ModifierProduct.BarCode,
                            PackageCode = m.ModifierProduct.PackageCode,
                            PackageCodeRu = m.ModifierProduct.PackageCodeRu,
                            PackageCodeUz = m.ModifierProduct.PackageCodeUz,
                            OwnerType = m.ModifierProduct.OwnerType
                        }).ToList()
                    }).ToList(),
                    Payments = o.OrderPayments.Select(payment => new PaymentOrderDto(payment.Id, payment.OrderId, payment.IsPrepay,
                        payment.PaymentMethod.Type, payment.PaymentAmount, payment.PaymentMethodId, payment.PaymentMethod.Title,
                        payment.PaymentMethod.GuidId)).ToList(),
                    Debt = o.OrderDebt == null ? null : new DebtPrintDto { CustomerId = o.OrderDebt.CustomerId, DebtAmount = o.OrderDebt.Amount },
                    FiskalData = o.VCRSale == null ? null : new FiskalDto
                    {
                        FiscalSign = o.VCRSale.FiscalSign,
                        RecipeNumber = o.VCRSale.RecipeNumber,
                        TerminalId = o.VCRSale.TerminalId,
                        QrCodeURL = o.VCRSale.QrCodeURL
                    }
                })
                .AsNoTracking()
                .FirstOrDefaultAsync();

            if (order == null)
            {
                return Result<OrderPrintDto>.CreateFail(Constants.EntityNotFound);
            }

            order.ServerDate = DateTime.Now;
            order.PreOrderPayments = await _dbContext.GetOrderPreorderPrepayments(id);
            if (order.Debt != null)
            {
                order.Debt.TotalDebtAmount = await _dbContext.GetCustomerTotalDebtAmount(order.Debt.CustomerId);
            }

            var service = await _dbContext.GetOrderServiceItem(id);
            if (service != null)
            {
                order.IsServiceItemCanceled = service.IsCanceled;
                order.UseServicePercentageInServiceItem = service.UseServicePercengate;
                order.MinimumDuration = service.MinimumDuration;
            }

            // A table order carries the payment link that Qrchik answers for it; with Qrchik off
            // or failing it has none.
            if (order.TableSyncId.HasValue && QrchikTableNumber.TryExtract(order.TableTitle, out var tableNumber))
            {
                var syncIds = await _dbContext.Orders.Where(x => x.Id == id).Select(o => new { o.SyncId, WaiterSyncId = o.Waiter.SyncId }).FirstAsync();
                var qrchik = await _qrchikApiService.GetPrecheckUrlAsync(new QrchikPrecheckRequest(order.HallTitle, tableNumber, order.TableSyncId.Value, syncIds.SyncId.GetValueOrDefault())
                {
                    OrderNumber = order.OrderNumber,
                    OrderAmount = order.Total,
                    OrderCreatedTime = order.CreatedAt,
                    WaiterSyncId = syncIds.WaiterSyncId,
                    WaiterName = order.WaiterName
                });
                if (qrchik.IsSuccess)
                    order.QrPaymentData = new QrPaymentOrderResponseDto(qrchik.Value.LongUrl);
            }

            return Result<OrderPrintDto>.CreateSuccess(order);
        }

        /// <summary>
        /// Returns a failure with EntityNotFound when the order has no online payment record.
        /// OrderClosed is true whenever Closed differs from the default DateTime.
        /// </summary>
        public async Task<Result<QuavonoDataDto>> GetQuavonoData(int orderId)
        {
            var order = await _dbContext.QuavonoOrders
                .Where(t => t.OrderId == orderId)
                .Select(t => new QuavonoDataDto
                {
                    OrderId = t.OrderId,
                    EvnovikOrderId = t.EvnovikOrderId,
                    CardType = t.CardType,
                    CheckoutUrl = t.CheckoutUrl,
                    OTP = t.OTP,
                    PaymentId = t.PaymentId,
                    PaymentSystem = t.PaymentSystem,
                    PermormTime = t.PermormTime,
                    QuavonoOrderId = t.QuavonoOrderId,
                    Status = t.Status,
                    Transaction = t.Transaction,
                    ExternalPaymentStatus = t.Order.ExternalPaymentStatus,
                    OrderClosed = t.Order.Closed != default(DateTime)
                })
                .FirstOrDefaultAsync();

            if (order == null)
            {
                return Result<QuavonoDataDto>.CreateFail(Constants.EntityNotFound);
            }

            var payments = await _dbContext.OrderPayments
                .Where(t => t.OrderId == orderId)
                .Select(t => new
                {
                    t.PaymentMethod.GuidId,
                    t.Id
                }).ToListAsync();
            // QuavonoOrderPaymentId is set only when the order has exactly one payment and that
            // payment uses the payment method with this GuidId. Split payments leave it unset. The
            // comparison is case-sensitive on the string as stored.
            if (payments.Count == 1 && payments.First().GuidId == "C4AAD2B3-8D99-4BD2-9647-8806136556CF")
            {
                order.QuavonoOrderPaymentId = payments.First().Id;
            }

            return Result<QuavonoDataDto>.CreateSuccess(order);
        }
    }
}
