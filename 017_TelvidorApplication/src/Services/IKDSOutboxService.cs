/*
 * Contract for a kitchen display outbox. Messages are enqueued per order, and terminals identified
 * by token fetch pending messages after a sequence number, 100 at a time by default. Terminals
 * then acknowledge them by id, and delivered messages older than a number of hours, 24 by default,
 * are cleaned up.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;

namespace Telvidor.Application.Services
{
    public interface IKDSOutboxService
    {
        Task EnqueueMessage(int orderId, KDSMessageType messageType, OrderedProductDto dto);
        Task<IEnumerable<KDSOutboxMessageDto>> GetPendingMessages(string terminalToken, long? afterSequence, int limit = 100);
        Task AcknowledgeMessages(string terminalToken, IEnumerable<long> messageIds);
        Task UpdateTerminalSettings(string terminalToken, int[] productIds, int[] comboProductIds, IEnumerable<KDSComboProductDto> comboProducts, int[] printProductIds);
        Task CleanupDeliveredMessages(int hoursOld = 24);
        Task CreateOutboxEvent<T>(T data, int orderId, KDSMessageType kDSMessageType);
        void InvalidateCache();
    }
}
