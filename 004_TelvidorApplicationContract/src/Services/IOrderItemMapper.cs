/*
 * Maps order items to IAmOrderItem and groups new, updated and removed items into an
 * OrderItemContainer. Mapping relies on ProductKitchenInfo keyed by product id. The synchronous
 * methods take that dictionary from the caller. The async ones take no dictionary, and
 * LoadProductsAsync builds one from product ids. ToKitchenPositions and ToKitchenData then turn
 * mapped items or an update response into kitchen payloads.
 */
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderItemMapper
    {
        IAmOrderItem Map(OrderItem item, ProductKitchenInfo product, IDictionary<int, ProductKitchenInfo> allProducts, string comment = null);
        IAmOrderItem Map(RemovedOrderItem item, ProductKitchenInfo product, IDictionary<int, ProductKitchenInfo> allProducts, string comment = null);
        /// <summary>
        /// Overload for the OrderItemBase type. Callers holding a concrete OrderItem or
        /// RemovedOrderItem bind to the more specific overloads above.
        /// </summary>
        IAmOrderItem Map(OrderItemBase item, ProductKitchenInfo product, IDictionary<int, ProductKitchenInfo> allProducts, string comment = null);

        OrderItemContainer ToContainer(IEnumerable<OrderItem> newItems,
            IEnumerable<OrderItem> updatedItems,
            IEnumerable<RemovedOrderItem> removedItems,
            IDictionary<int, ProductKitchenInfo> products, IEnumerable<OrderitemDto> orderitemDtos);
        /// <summary>
        /// orderitemDtos defaults to null here and in MapOrderItemsAsync and MapOrderItems, so
        /// callers may omit it.
        /// </summary>
        Task<OrderItemContainer> ToContainerAsync(IEnumerable<OrderItem> newItems, IEnumerable<OrderItem> updatedItems, IEnumerable<RemovedOrderItem> removedItems, IEnumerable<OrderitemDto> orderitemDtos = null);
        Task<Dictionary<int, ProductKitchenInfo>> LoadProductsAsync(IEnumerable<int> productsIdList);
        Task<IEnumerable<IAmOrderItem>> MapOrderItemsAsync(IEnumerable<OrderItem> orderItems, IEnumerable<OrderitemDto> orderitemDtos = null);
        IEnumerable<IAmOrderItem> MapOrderItems(IEnumerable<OrderItem> orderItems, IDictionary<int, ProductKitchenInfo> products, IEnumerable<OrderitemDto> orderitemDtos = null);
        Task<OrderItemContainer> ToWorkerPersonalContainerAsync(IEnumerable<WorkerPersonalOrderItem> newItems);
        IEnumerable<KDSOrderItemDto> ToKitchenPositions(IEnumerable<IAmOrderItem> orderItems);
        IOrderKitchenData ToKitchenData(IOrderUpdateResponse orderUpdateResponse, System.DateTime dateTime, string comment);
    }
}
