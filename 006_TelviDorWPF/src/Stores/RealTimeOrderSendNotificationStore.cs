/*
 * Tracks the products of one order as it is being built and reports each change over SignalR. Each
 * instance gets a fresh GUID as its order id and starts with an empty product list. The add and
 * remove methods either adjust or overwrite a product's count through a delegate, then share one
 * step that sends the changed item with the whole list. That step sends only if the real-time
 * notification setting was on at construction. Cancelling always sends an id-only message.
 */
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.Stores
{
    public class RealTimeOrderSendNotificationStore
    {
        private readonly SignalRService _signalRService;

        public string OrderId { get; }

        public List<OrderedProductItemDto> Products { get; }

        public bool CanNotify { get; }

        public RealTimeOrderSendNotificationStore(SignalRService signalRService, IApplicationSettingService applicationSettingService)
        {
            _signalRService = signalRService;
            OrderId = Guid.NewGuid().ToString();
            Products = new List<OrderedProductItemDto>();
            // Read once here, so a later change to the setting does not affect this instance.
            CanNotify = applicationSettingService.ApplicationSetting.NotifyInRealTimeOrderChanging;
        }

        public void OrderCanceled()
        {
            _signalRService.RealTimeOrderCanceled(new RealTimeOrderCanceled { Id = OrderId });
        }

        public void OrderItemAddedFromCart(ProductViewModel productViewModel, double count)
        {
            OrderItemAdded(productViewModel, (OrderedProductItemDto product) => product.Count += count);
        }

        public void OrderItemAddedByCount(ProductViewModel productViewModel, double count)
        {
            OrderItemAdded(productViewModel, (OrderedProductItemDto product) => product.Count = count);
        }

        /// <summary>
        /// A product not yet in the list is created and added before the delegate runs, so both the
        /// add-to and set-to variants also work for a first add.
        /// </summary>
        private void OrderItemAdded(ProductViewModel productViewModel, Action<OrderedProductItemDto> countChanged)
        {
            var product = Find(productViewModel.Id);
            if (product == null)
            {
                product = new OrderedProductItemDto { ProductTitle = productViewModel.Title, ProductId = productViewModel.Id };
                Products.Add(product);
            }
            countChanged(product);
            OrderItemChanged(product);
        }

        public void OrderItemRemovedFromCart(int productId, double count)
        {
            OrderItemRemoved(productId, (OrderedProductItemDto product) => product.Count -= count);
        }

        public void OrderItemRemovedByCount(int productId, double count)
        {
            OrderItemRemoved(productId, (OrderedProductItemDto product) => product.Count = count);
        }

        private void OrderItemRemoved(int productId, Action<OrderedProductItemDto> countChanged)
        {
            var product = Find(productId);
            if (product == null)
            {
                // An unknown product id sends no notification.
                return;
            }
            countChanged?.Invoke(product);
            // Example: Count 3, then OrderItemRemovedFromCart with 5 gives -2, so the item leaves
            // the list but is still sent as the changed product.
            if (product.Count <= 0)
            {
                Products.Remove(product);
            }
            OrderItemChanged(product);
        }

        /// <summary>
        /// The list holds at most one entry per ProductId, because OrderItemAdded creates one only
        /// when this returns null.
        /// </summary>
        private OrderedProductItemDto Find(int productId) => Products.FirstOrDefault(x => x.ProductId == productId);

        private async Task OrderItemChanged(OrderedProductItemDto orderedProductItemDto)
        {
            if (CanNotify)
            {
                await _signalRService.RealTimeOrderItemChanging(GetPreparedModel(orderedProductItemDto));
            }
        }

        /// <summary>
        /// Products is the live list instance, not a copy, so it already reflects the change just
        /// made.
        /// </summary>
        private RealTimeOrderChangingDto GetPreparedModel(OrderedProductItemDto orderedProductItemDto)
        {
            return new RealTimeOrderChangingDto
            {
                CurrentProductChanged = orderedProductItemDto,
                Id = OrderId,
                Products = Products,
            };
        }
    }
}
