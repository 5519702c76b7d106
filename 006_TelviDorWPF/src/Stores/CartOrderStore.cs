/*
 * Holds the cart for one order being edited: its items, the quantities taken off already saved
 * items, and the order's money, customer and printing fields. Items are matched by product id plus
 * a group number, and new additions always go into the store's current GroupNumber. Removing from
 * an item that has an OrderItemId records the amount in RemovedProducts, and adding back to an
 * existing item cancels such a record. SetOrder replaces the items and copies an order's fields,
 * and the Set methods return the store so calls can be chained.
 */
#nullable disable
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.Stores
{
    public class CartOrderStore
    {
        /// <summary>
        /// Items stay in this list when their Count drops to zero, so later lookups filter on Count
        /// where it matters.
        /// </summary>
        private List<OrderItemViewModel> _orderItems;

        /// <summary>
        /// One entry per product id and group number, whose Count is a running total of what was
        /// taken off that item.
        /// </summary>
        private List<ProductViewModel> _removedProducts;

        public int TableModelId { get; set; }
        public HallViewModelBase Hall { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public int GroupNumber { get; set; }
        public int OrderId { get; set; }
        public int FoodPointId { get; set; }
        public int ArticulId { get; set; }
        /// <summary>
        /// An OrderId of zero, as left by the constructor or a DTO with no id, marks an order that
        /// has not been saved.
        /// </summary>
        public bool IsNewOrder => OrderId == 0;
        public decimal DeliverPrice { get; set; }
        public decimal Cashback { get; set; }
        public int? DeliverId { get; set; }
        public string KitchenComment { get; set; }
        public string ChequeComment { get; set; }
        public decimal PayedTotal { get; set; }

        public decimal Total { get; set; }

        public decimal ServiceTotal { get; set; }
        public decimal Change { get; set; }
        public decimal ServicePercentage { get; set; }
        public decimal TotalDiscount { get; set; }
        public int GuestCount { get; set; }
        public string TableTitle { get; set; }
        public string OrderNumber { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string CustomerAddress { get; set; }
        public int? CustomerId { get; set; }
        public bool CurrentOrderSendedToTax { get; set; }
        public bool ToTheDoor { get; set; }
        public bool SendTax { get; set; }
        public bool Printed { get; set; }
        public decimal VATTotal { get; set; }
        public bool IncludeDeliveryPrice { get; set; }
        public DateTime OrderCreated { get; set; }

        public PrinterSetting Setting { get; set; }

        public IEnumerable<ProductViewModel> RemovedProducts => _removedProducts;

        public IEnumerable<OrderItemViewModel> OrderItems => _orderItems;

        public List<PaymentOrderDto> PaymentOrderDtos { get; set; }
        public OrderType OrderType { get; set; }

        /// <summary>
        /// True when any payment in PaymentOrderDtos uses the PayMe method, and false when the list
        /// is null or has no such entry.
        /// </summary>
        public bool IsPayme
        {
            get
            {
                if (PaymentOrderDtos != null)
                {
                    return PaymentOrderDtos.Any(f => f.PaymentMethod == Domain.Enumerations.PaymentMethod.PayMe);
                }

                return false;
            }
        }
        public string WorkerNameCreatedOrder { get; set; }
        public bool SplittedOrder { get; set; }
        public CartOrderStore()
        {
            _removedProducts = new List<ProductViewModel>();
            _orderItems = new List<OrderItemViewModel>();
        }
        /// <summary>
        /// Looks up the item by product id and the store's current GroupNumber, not the product's
        /// own group, so adding one product in two groups gives two separate items. A new item
        /// starts at Count 1, and an existing one is bumped by one and may cancel a recorded
        /// removal.
        /// </summary>
        public OrderItemViewModel AddProduct(ProductViewModel productViewModel)
        {
            var existed = _orderItems
                .FirstOrDefault(x => x.Product.Id == productViewModel.Id && x.GroupNumber == GroupNumber);
            if (existed == null)
            {
                existed = new OrderItemViewModel
                {
                    Count = 1,
                    Price = productViewModel.Price,
                    Product = productViewModel,
                    GroupNumber = GroupNumber,
                    UseInServicePercentage = productViewModel.UseInServicePercentage,

                };
                _orderItems.Add(existed);
            }
            else
            {
                existed.Count += 1;
                // Only reached for an existing item, so a first add into a group never touches the
                // removed list.
                ObserveAddProductOnRemovedProductsCollection(productViewModel);
            }
            return existed;
        }

        /// <summary>
        /// Picks the item in the product's own group first, and otherwise falls back to the highest
        /// group that still has a nonzero count. For example, with items in groups 1 and 3 and the
        /// product in group 2, group 3 is decremented. The product needs at least one item with a
        /// nonzero count, because Max over an empty sequence throws.
        /// </summary>
        public void RemoveProduct(ProductViewModel productViewModel)
        {
            int lastGroupNumber = _orderItems
                .Where(x => x.Product.Id == productViewModel.Id && x.Count != 0)
                .Max(x => x.GroupNumber);

            var existed = _orderItems
                .FirstOrDefault(x => x.Product.Id == productViewModel.Id &&
                x.GroupNumber == productViewModel.GroupNumber &&
                x.Count != 0);

            if (existed == null)
            {
                existed = _orderItems.FirstOrDefault(
                    x => x.Product.Id == productViewModel.Id &&
                    x.GroupNumber == lastGroupNumber);
            }

            // Only items already saved (OrderItemId above zero) are recorded as removed; unsaved
            // items are just decremented.
            if (existed.OrderItemId > 0)
            {
                ObserveRemoveProductOnRemovedProductsCollection(productViewModel,
                (double)existed.Count);
            }

            existed.Count--;

            // Clamps at zero instead of deleting the item, so the entry stays in the list.
            if (existed.Count <= 0)
            {
                existed.Count = 0;
            }

        }

        /// <summary>
        /// Same decrement as RemoveProduct, but the item is found by a label it carries and that
        /// label is taken off its Labels list. A missing label gives a null item, which the next
        /// line dereferences.
        /// </summary>
        public void RemoveProductByLabelValue(ProductViewModel productViewModel, string labelValue)
        {
            var existed = GetOrderItemByLabelValue(productViewModel.Id, labelValue);

            if (existed.OrderItemId > 0)
            {
                ObserveRemoveProductOnRemovedProductsCollection(productViewModel,
                    (double)existed.Count);
            }

            var label = existed.Labels.FirstOrDefault(x => x == labelValue);

            existed.Labels.Remove(label);
            existed.Count--;

            if (existed.Count <= 0)
            {
                existed.Count = 0;
            }
        }

        public OrderItemViewModel GetOrderItemByLabelValue(int productId, string labelValue)
        {
            return _orderItems
                .Where(x => x.Product.Id == productId)
                .Where(x => x.Labels.Any(f => f == labelValue))
                .FirstOrDefault();
        }

        /// <summary>
        /// Undoes one recorded removal for the product's group and drops the entry once its count
        /// reaches zero.
        /// </summary>
        private void ObserveAddProductOnRemovedProductsCollection(ProductViewModel product)
        {
            var existed = RemovedProducts.FirstOrDefault(x => x.Id == product.Id && x.GroupNumber == product.GroupNumber);

            if (existed != null)
            {
                existed.Count--;

                if (existed.Count == 0)
                {
                    _removedProducts.Remove(existed);
                }
            }
        }

        /// <summary>
        /// A count below 1, such as 0.5, adds that fractional amount to the removed total, and any
        /// count of 1 or more adds exactly one. For example, removing from an item of 3 adds 1, but
        /// removing from an item of 0.5 adds 0.5.
        /// </summary>
        private void ObserveRemoveProductOnRemovedProductsCollection(ProductViewModel product, double count)
        {
            var existed = RemovedProducts.FirstOrDefault(x => x.Id == product.Id && x.GroupNumber == product.GroupNumber);

            if (existed == null)
            {
                existed = new ProductViewModel(product.Id, product.Title, product.Price, 0, string.Empty, string.Empty, string.Empty, false)
                { GroupNumber = product.GroupNumber };
                _removedProducts.Add(existed);
            }

            if (count < 1)
            {
                existed.Count = existed.Count + Math.Abs(count);
            }
            else
            {
                existed.Count++;
            }
        }

        /// <summary>
        /// Sets the item's count outright rather than adding to it, and creates the item in the
        /// current group with a copy of the product if it is missing.
        /// </summary>
        public void ProductCountChangeWhenAddCount(ProductViewModel productViewModel, decimal count)
        {
            var existed = _orderItems.FirstOrDefault(x => x.Product.Id == productViewModel.Id && x.GroupNumber == GroupNumber);

            if (existed == null)
            {
                existed = new OrderItemViewModel
                {
                    GroupNumber = GroupNumber,
                    Price = productViewModel.Price,
                    Product = new ProductViewModel(productViewModel),
                    UseInServicePercentage = productViewModel.UseInServicePercentage
                };
                _orderItems.Add(existed);
            }

            existed.Count = count;
        }

        /// <summary>
        /// When the product's group is the current group, the count is only reduced and nothing is
        /// recorded. For an item in another group, the recorded removal is capped at what the item
        /// holds. For example, a count of 2 with 5 requested leaves the item at 0 and adds 2 to
        /// RemovedProducts, while a count of 5 with 2 requested leaves 3 and adds 2.
        /// </summary>
        public void ProductCountChangeWhenRemoveCount(ProductViewModel productViewModel, decimal previousCount, decimal wantToMinusCount)
        {
            var existed = _orderItems.Where(x => x.Count != 0).Where(x => x.Product.Id == productViewModel.Id)
                .Where(x => x.GroupNumber == productViewModel.GroupNumber).FirstOrDefault();

            if (productViewModel.GroupNumber == GroupNumber)
            {
                existed.Count -= wantToMinusCount;
                return;
            }
            if (existed.Count >= wantToMinusCount)
            {
                existed.Count -= wantToMinusCount;

                var item = RemovedProducts.FirstOrDefault(
                    x => x.Id == productViewModel.Id && x.GroupNumber == existed.GroupNumber);

                if (item == null)
                {
                    item = new ProductViewModel(productViewModel.Id, productViewModel.Title, productViewModel.Price, 0, string.Empty, string.Empty, string.Empty, false)
                    { GroupNumber = productViewModel.GroupNumber };
                    _removedProducts.Add(item);
                }
                // Added, not assigned, so the recorded removal accumulates every
                // subtraction for this product and group.
                item.Count += (double)wantToMinusCount;
            }
            else
            {
                var before = existed.Count;
                wantToMinusCount -= existed.Count;
                existed.Count = 0;

                var item = RemovedProducts.FirstOrDefault(
                    x => x.Id == productViewModel.Id && x.GroupNumber == existed.GroupNumber);

                if (item == null)
                {
                    item = new ProductViewModel(productViewModel.Id, productViewModel.Title, productViewModel.Price, 0, string.Empty, string.Empty, string.Empty, false)
                    { GroupNumber = productViewModel.GroupNumber };
                    _removedProducts.Add(item);
                }
                item.Count += (double)before;
            }
        }

        public CartOrderStore SetOrder(OrderWithRemovedOrderItemDto order)
        {
            // A null item collection from the DTO becomes an empty list, so OrderItems is never
            // null afterwards.
            _orderItems = order.OrderItems != null ? OrderItemViewModel.Build(order.OrderItems).ToList() : Enumerable.Empty<OrderItemViewModel>().ToList();
            // Counts only items flagged for the service charge; for example, 2 × 50 plus 1 × 100
            // gives 200.
            var useInservicePercentage = _orderItems.Where(x => x.UseInServicePercentage).Sum(x => x.Count * x.Price);
            OrderId = order.OrderId;
            ArticulId = order.ArticulId;
            ChequeComment = order.Comment;
            DeliverPrice = order.DeliverPrice;
            DiscountPercent = order.DiscountPercent;
            DiscountAmount = order.DiscountAmount;
            Change = order.Change;
            FoodPointId = order.FoodPointId;
            ServicePercentage = order.ServicePercentage;
            GuestCount = order.GuestCount;
            OrderNumber = order.OrderNumber;
            PayedTotal = order.PayedTotal;
            TotalDiscount = order.TotalDiscount;
            CustomerAddress = order.CustomerAddress;
            CustomerPhoneNumber = order.CustomerPhoneNumber;
            Total = order.Total;
            OrderCreated = order.Created;
            CurrentOrderSendedToTax = order.SendedToTax;
            // Computed here rather than copied from the DTO; with a base of 200 and a
            // ServicePercentage of 10 it becomes 20.
            ServiceTotal = useInservicePercentage * order.ServicePercentage / 100;
            OrderType = order.OrderType;
            ToTheDoor = order.ToTheDoor;
            SendTax = order.SendToTax;
            Printed = order.Printed;
            Cashback = order.Cashback;
            VATTotal = order.VATTotal;
            CustomerId = order.CustomerId;
            IncludeDeliveryPrice = order.IncludeDeliverPrice;
            WorkerNameCreatedOrder = order.WorkerNameCreatedOrder;
            // A null payment list becomes an empty list, and a non-null one is copied into a new
            // list owned by the store.
            if (order.PaymentOrders == null)
            {
                PaymentOrderDtos = new List<PaymentOrderDto>();
            }
            else
            {
                PaymentOrderDtos = new List<PaymentOrderDto>(order.PaymentOrders);
            }
            return this;
        }

        /// <summary>
        /// Replaces the item list with a new list built from the given sequence. RemovedProducts is
        /// left as it is.
        /// </summary>
        public CartOrderStore SetOrderItems(IEnumerable<OrderItemViewModel> orderItemViewModels)
        {
            _orderItems = new(orderItemViewModels);
            return this;
        }

        public CartOrderStore SetGroupNumber(int groupNumber)
        {
            GroupNumber = groupNumber;
            return this;
        }

        public CartOrderStore SetTableModelId(int tableId)
        {
            TableModelId = tableId;
            return this;
        }

        public CartOrderStore SetHall(HallViewModelBase hall)
        {
            Hall = hall;
            return this;
        }

        public CartOrderStore SetTableTitle(string tableTitle)
        {
            TableTitle = tableTitle;
            return this;
        }

        public CartOrderStore SetDefaultHall()
        {
            Hall = new("", 0, default);
            return this;
        }

        /// <summary>
        /// Hands the current items and the store's cashback, service, delivery, discount and tax
        /// settings to the OrderItems Recalculate extension together with the given VAT percent.
        /// </summary>
        public TotalDto Recalculate(decimal vatPercent)
        {
            return OrderItems.Recalculate(Cashback, ServicePercentage, vatPercent, DeliverPrice, DiscountAmount, DiscountPercent, SendTax, IncludeDeliveryPrice);
        }

        /// <summary>
        /// Overwrites VATPercent on every current item with the same value.
        /// </summary>
        public void SetOrderItemsVATPercent(decimal percent)
        {
            foreach (var items in _orderItems)
            {
                items.VATPercent = percent;
            }
        }
    }
}
