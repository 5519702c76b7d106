// Apps/TelviDor.WPF/Services/ICartOperationService.cs
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.Services
{
    /// <summary>
    /// Service for performing cart operations including adding, removing, and modifying products.
    /// 
    /// The cart context (CartStoreBase) MUST be passed to each method call.
    /// </summary>
    public interface ICartOperationService
    {
        /// <summary>
        /// Adds a product to the specified cart.
        /// </summary>
        /// <param name="cart">The cart store to add the product to (required)</param>
        /// <param name="menuProduct">The product to add</param>
        /// <param name="guestIdentity">The guest identity for this item</param>
        /// <param name="isTakeAway">Whether the product is for takeaway</param>
        /// <param name="price">Final price including modifiers</param>
        /// <param name="count">Quantity to add</param>
        /// <param name="label">Optional label</param>
        /// <returns>The added order item</returns>
        OrderItemViewModel AddProduct(
            CartStoreBase cart,
            IMenuProduct menuProduct,
            int guestIdentity,
            bool isTakeAway,
            decimal price,
            decimal count,
            string label = default);

        /// <summary>
        /// Removes a product from the specified cart.
        /// </summary>
        /// <param name="cart">The cart store to remove from (required)</param>
        /// <param name="cartItem">The cart item to remove</param>
        /// <param name="menuProduct">The menu product</param>
        /// <param name="count">Quantity to remove</param>
        /// <param name="label">Optional label</param>
        /// <param name="canWorkerRemoveOrderItem">Whether worker has permission</param>
        /// <param name="currentGroupNumber">Current group number</param>
        /// <param name="deleteReasonId">Reason for deletion</param>
        /// <param name="deleteComment">Comment for deletion</param>
        /// <param name="withWriteOff">Whether to write off</param>
        void RemoveProduct(
            CartStoreBase cart,
            CartOrderItemContainer cartItem,
            IMenuProduct menuProduct,
            decimal count = 1,
            string label = default,
            bool canWorkerRemoveOrderItem = true,
            int currentGroupNumber = 1,
            int? deleteReasonId = default,
            string deleteComment = default,
            bool withWriteOff = false);

        /// <summary>
        /// Handles quantity change operations (increment, decrement, or specific value).
        /// </summary>
        /// <param name="cart">The cart store (required)</param>
        /// <param name="cartItem">The cart item to modify</param>
        /// <param name="menuProduct">The menu product</param>
        /// <param name="inputValue">The value to add/subtract or set</param>
        /// <param name="operation">Plus, Minus, or Equal operation</param>
        /// <param name="canWorkerRemoveOrderItem">Whether worker has permission to remove</param>
        /// <param name="currentGroupNumber">Current group number</param>
        /// <param name="deleteReasonId">Reason for deletion</param>
        /// <param name="deleteComment">Comment for deletion</param>
        /// <param name="withWriteOff">Whether to write off</param>
        void HandleQuantityChange(
            CartStoreBase cart,
            CartOrderItemContainer cartItem,
            IMenuProduct menuProduct,
            decimal inputValue,
            CalcCountOperation operation,
            bool canWorkerRemoveOrderItem,
            int currentGroupNumber,
            int? deleteReasonId = default,
            string deleteComment = default,
            bool withWriteOff = false);

        /// <summary>
        /// Gets available count for a product based on remainder.
        /// </summary>
        decimal GetAvailableCount(IMenuProduct menuProduct, decimal requestedCount);

        /// <summary>
        /// Checks if removing would exceed active quantity.
        /// </summary>
        bool RemovingMoreThanOrdered(
            CartStoreBase cart,
            CartOrderItemContainer cartOrderItemContainer,
            decimal qtyToRemove);
    }
}
