using System.Threading.Tasks;
using TelviDor.Shared.Responses;
using TelviDor.Shared;
using TelviDor.WPF.Models.Infrastructure;

namespace TelviDor.WPF.Services
{
    /// <summary>
    /// Service for performing operations on orders, including cancellation and completion.
    /// </summary>
    public interface IOrderOperationService
    {
        /// <summary>
        /// Cancels the specified order.
        /// </summary>
        /// <param name="order">The order to cancel.</param>
        /// <returns>Result of the cancellation operation.</returns>
        Task<Result> CancelOrder(OrderBase order);

        /// <summary>
        /// Completes the specified order instantly.
        /// </summary>
        /// <param name="order">The order to complete.</param>
        /// <returns>Result containing the updated order or an error.</returns>
        Task<Result<OrderDtoResponse>> FastOrderComplete(OrderBase order);

        /// <summary>
        /// Marks the specified order as ready.
        /// </summary>
        /// <param name="orderId">The order to mark as ready.</param>
        /// <returns>Result of the operation.</returns>
        Task<Result> MakeOrderReady(int orderId);

        /// <summary>
        /// Restores a canceled or completed order.
        /// </summary>
        /// <param name="isCanceled">Whether the order is canceled.</param>
        /// <param name="hasDebt">Whether the order has debt.</param>
        /// <param name="loyaltyDiscount">The loyalty discount amount.</param>
        /// <param name="orderId">The order to restore.</param>
        /// <returns>Result of the operation.</returns>
        Task<Result> RestoreOrder(bool isCanceled, bool hasDebt, decimal loyaltyDiscount, int orderId);
    }
}
