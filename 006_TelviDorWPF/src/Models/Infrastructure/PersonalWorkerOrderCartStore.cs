/*
 * Keeps the editable cart for a worker's order: item lines keyed by product id and group number,
 * plus a record of removed quantities per product and group. GroupNumber is the current group:
 * additions and absolute count changes go to it, while removals can reach lines of any group.
 * SetOrder loads a saved order and SetGroupNumber picks the group, and both return the store for
 * chaining. The add and remove methods keep RemovedProducts in step, so re-adding a product
 * offsets a removal recorded earlier.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class PersonalWorkerOrderCartStore
    {
        /// <summary>
        /// SetOrder replaces this list wholesale. Lines are never deleted here, only set to zero,
        /// so zero-count lines stay in the list.
        /// </summary>
        private List<OrderItemViewModel> _orderItems;
        /// <summary>
        /// Holds one ProductViewModel per product id and group, whose Count accumulates the removed
        /// quantity. An entry is dropped once re-adding brings it back to zero.
        /// </summary>
        private List<ProductViewModel> _removedProducts;

        public int GroupNumber { get; set; }
        public int OrderId { get; set; }
        public bool IsNewOrder => OrderId == 0;
        public string KitchenComment { get; set; }
        public string ChequeComment { get; set; }
        public decimal Total { get; set; }
        public decimal PayedTotal { get; set; }
        public decimal Discount { get; set; }
        public string OrderNumber { get; set; }
        public int WorkerArticulId { get; set; }
        public string WorkerName { get; set; }
        public System.DateTime OrderCreated { get; set; }
        public IEnumerable<ProductViewModel> RemovedProducts => _removedProducts;
        public IEnumerable<OrderItemViewModel> OrderItems => _orderItems;
        /// <summary>
        /// Sums Count times Price over all lines, and zero-count lines add nothing: 2 at 3.50 and 1
        /// at 4.00 give 11.00.
        /// </summary>
        public decimal OrderItemTotal => OrderItems.Sum(x => x.Count * x.Price);
        public OrderType OrderType { get; set; }



        public PersonalWorkerOrderCartStore()
        {
            _removedProducts = new List<ProductViewModel>();
            _orderItems = new List<OrderItemViewModel>();
        }

        public void AddProduct(ProductViewModel productViewModel)
        {
            // The lookup uses the store's GroupNumber, not the product's, so additions always land
            // in the current group.
            var existed = _orderItems.FirstOrDefault(x => x.Product.Id == productViewModel.Id && x.GroupNumber == GroupNumber);
            if (existed == null)
            {
                var orderItem = new OrderItemViewModel
                {
                    Count = 1,
                    Price = productViewModel.Price,
                    Product = productViewModel,
                    GroupNumber = GroupNumber,
                    UseInServicePercentage = productViewModel.UseInServicePercentage
                };
                _orderItems.Add(orderItem);


            }
            else
            {
                existed.Count++;
                // The removal record is found by the product's own GroupNumber, and one unit of it
                // is cancelled. The new-line branch above leaves the record untouched.
                ObserveAddProductOnRemovedProductsCollection(productViewModel);
            }
        }
        public void RemoveProduct(ProductViewModel productViewModel)
        {
            // The highest group with a nonzero line of this product is the fallback target. Max
            // throws on an empty sequence, so the product must have at least one nonzero line.
            int lastGroupNumber = _orderItems
                .Where(x => x.Product.Id == productViewModel.Id && x.Count != 0)
                .Max(x => x.GroupNumber);

            var existed = _orderItems.FirstOrDefault(x => x.Product.Id == productViewModel.Id && x.GroupNumber == productViewModel.GroupNumber && x.Count != 0);
            if (existed == null)
            {
                // Fallback example: with nonzero lines in groups 1 and 3 and a product from group
                // 2, the group 3 line is lowered.
                existed = _orderItems.FirstOrDefault(x => x.Product.Id == productViewModel.Id && x.GroupNumber == lastGroupNumber);
            }
            // Only lines whose OrderItemId is above zero record a removal. The count passed in is
            // the value before the decrement below.
            if (existed.OrderItemId > 0)
            {
                ObserveRemoveProductOnRemovedProductsCollection(new ProductViewModel(productViewModel) { GroupNumber = existed.GroupNumber }, (double)existed.Count);
            }
            existed.Count--;
            // Clamps at zero, so a line of 0.5 ends at 0 instead of -0.5.
            if (existed.Count <= 0m)
            {
                existed.Count = 0;
            }
        }

        /// <summary>
        /// Cancels one unit of an earlier recorded removal for the product and group. With nothing
        /// recorded, it does nothing.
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
        /// Finds or creates the removal record for the product and group, then grows it. A count
        /// under one adds its absolute value, and any other count adds one: a line of 0.5 adds 0.5,
        /// while a line of 3 adds 1.
        /// </summary>
        private void ObserveRemoveProductOnRemovedProductsCollection(ProductViewModel product, double count)
        {
            var existed = RemovedProducts.FirstOrDefault(x => x.Id == product.Id && x.GroupNumber == product.GroupNumber);
            if (existed == null)
            {
                existed = new ProductViewModel(product.Id, product.Title, product.Price, 0, string.Empty, string.Empty, string.Empty, false)
                {
                    GroupNumber = product.GroupNumber
                };
                _removedProducts.Add(existed);
            }
            if (count < 1)
            {
                existed.Count += System.Math.Abs(count);
            }
            else
            {
                existed.Count++;
            }
        }



        /// <summary>
        /// Sets the line in the current group to an absolute count. A missing line is created first
        /// with a copy of the product. RemovedProducts is not touched.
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
        /// Lowers a count by a given amount. In the current group the count may go negative. In
        /// other groups it is capped at the available count and the amount taken is added to the
        /// removal record: with 3 available and 5 requested the line becomes 0 and the removal grows by 3.
        /// </summary>
        public void ProductCountChangeWhenRemoveCount(ProductViewModel productViewModel, decimal previousCount, decimal wantToMinusCount)
        {
            // Matches a nonzero line in the product's own group. Both branches below dereference
            // it, so such a line must exist.
            var existed = _orderItems
                .Where(x => x.Count != 0)
                .Where(x => x.Product.Id == productViewModel.Id)
                .Where(x => x.GroupNumber == productViewModel.GroupNumber)
                .FirstOrDefault();

            // Lowering a line in the current group records no removal.
            if (productViewModel.GroupNumber == GroupNumber)
            {
                existed.Count -= wantToMinusCount;
            }
            else
            {
                if (existed.Count >= wantToMinusCount)
                {
                    existed.Count -= wantToMinusCount;
                    // The removal record is keyed by product id and the line's group, and it is
                    // created on first use.
                    var remove = RemovedProducts.FirstOrDefault(x => x.Id == productViewModel.Id && x.GroupNumber == existed.GroupNumber);
                    if (remove == null)
                    {
                        remove = new ProductViewModel(productViewModel.Id, productViewModel.Title, productViewModel.Price, 0, string.Empty, string.Empty, string.Empty, false)
                        {
                            GroupNumber = productViewModel.GroupNumber
                        };
                        _removedProducts.Add(remove);
                    }
                    remove.Count += (double)wantToMinusCount;
                }
                else
                {
                    decimal forRemove = existed.Count;
                    wantToMinusCount -= existed.Count;
                    existed.Count = 0;
                    var remove = RemovedProducts.FirstOrDefault(x => x.Id == productViewModel.Id && x.GroupNumber == existed.GroupNumber);
                    if (remove == null)
                    {
                        remove = new ProductViewModel(productViewModel.Id, productViewModel.Title, productViewModel.Price, 0, string.Empty, string.Empty, string.Empty, false)
                        {
                            GroupNumber = productViewModel.GroupNumber
                        };
                        _removedProducts.Add(remove);
                    }
                    remove.Count += (double)forRemove;
                }
            }
        }

        /// <summary>
        /// Replaces all lines from the DTO, using an empty list when Items is null.
        /// RemovedProducts, GroupNumber, KitchenComment and OrderType keep their current values.
        /// Total and PayedTotal both take order.Total.
        /// </summary>
        public PersonalWorkerOrderCartStore SetOrder(PersonalWorkerOrderAsObjectDto order)
        {
            _orderItems = order.Items != null ? OrderItemViewModel.Build(order.Items).ToList() : Enumerable.Empty<OrderItemViewModel>().ToList();


            OrderId = order.Id;
            ChequeComment = order.Comment;
            Total = order.Total;
            ChequeComment = order.Comment;
            OrderCreated = order.Created;
            OrderNumber = order.OrderNumber;
            WorkerArticulId = order.WorkerArticulId;

            PayedTotal = order.Total;
            Discount = order.TotalDiscount;


            return this;
        }
        /// <summary>
        /// Returns the store so the call can be chained after SetOrder.
        /// </summary>
        public PersonalWorkerOrderCartStore SetGroupNumber(int groupNumber)
        {
            GroupNumber = groupNumber;

            return this;
        }
    }
}
