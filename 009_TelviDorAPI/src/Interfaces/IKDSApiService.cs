using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Kitchen display screen calls.
    /// </summary>
    public interface IKDSApiService
    {
        /// <summary>
        /// Update order item state
        /// </summary>
        Task<Result> UpdateKDSItemState(UpdateOrderItemStateDto updateOrderItemStateDto);

        /// <summary>
        /// Confirm reading of removed order item
        /// </summary>
        Task<Result> ConfirmReadingRemovedOrderItemKDS(RemovedItemConfirmDto removedItemConfirmDto);

        /// <summary>
        /// Get kds ready or unready items
        /// </summary>
        Task<KDSItemsResponse> GetKDSItems(bool readyState, int lastNMinutes);

        /// <summary>
        /// Update kds settings
        /// </summary>
        Task<Result> UpdateKDSSettings(UpdateKDSSettingsDto dto);

        /// <summary>
        /// Get kds settings
        /// </summary>
        Task<KDSSettingsDto> GetKDSSettings();

        /// <summary>
        /// Get KDS outbox messages after a given sequence number
        /// </summary>
        Task<IEnumerable<KDSOutboxMessageDto>> GetKDSOutboxMessages(long? afterSequence);

        /// <summary>
        /// Acknowledge consumed KDS outbox messages
        /// </summary>
        Task<Result> AcknowledgeKDSMessages(IEnumerable<long> messageIds);

        /// <summary>
        /// Release the KDS slot
        /// </summary>
        Task<Result> ReleaseKDSSlot();

        /// <summary>
        /// Get current server time
        /// </summary>
        Task<ServerTimeDto> GetServerTime();

        /// <summary>
        /// Get all items from KDS list
        /// </summary>
        Task<IEnumerable<KDSProductListItemDto>> GetKDSProductList();
    }
}
