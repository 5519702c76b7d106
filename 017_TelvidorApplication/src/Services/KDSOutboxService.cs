/*
 * Keeps a per-terminal outbox for kitchen display (KDS) terminals. Order events are written as
 * rows with a per-terminal sequence number. Terminals poll by token for undelivered rows,
 * acknowledge them and report which products they handle. Both enqueue paths first check a static
 * cache of whether any configured KDS terminal exists, then load the terminals, get the next
 * sequence numbers in one grouped query, add one message per terminal and save once.
 * UpdateTerminalSettings and InvalidateCache reset that cache, and CleanupDeliveredMessages later
 * deletes acknowledged rows in bulk.
 */
namespace Telvidor.Application.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using TelviDor.Domain.Entities;
    using TelviDor.Infrastructure.Context;
    using TelviDor.Shared.DTO;
    using Microsoft.EntityFrameworkCore;
    using Newtonsoft.Json;

    public class KDSOutboxService : IKDSOutboxService
    {
        private readonly TelviDorDbContext _dbContext;

        // Кэш проверки наличия KDS терминалов
        private static DateTime _kdsTerminalsCacheExpiry = DateTime.MinValue;
        private static bool _hasKdsTerminals = false;
        /// <summary>
        /// Serialises the writes of the flag and its expiry so they change together.
        /// </summary>
        private static readonly object _cacheLock = new();
        private const int CacheMinutes = 5;

        public KDSOutboxService(TelviDorDbContext dbContext)
        {
            this._dbContext = dbContext;
        }

        /// <summary>
        /// Проверяет наличие KDS терминалов с кэшированием
        /// </summary>
        private async Task<bool> HasKdsTerminalsAsync()
        {
            // While the window is open a cached false can hide a newly configured terminal for up
            // to five minutes, which is why settings updates reset the expiry.
            if (DateTime.Now < _kdsTerminalsCacheExpiry)
            {
                return _hasKdsTerminals;
            }

            // A terminal counts only when it is flagged IsKDS and has at least one product id;
            // combo ids alone are not enough, and the enqueue methods use the same condition.
            bool result = await this._dbContext.Terminals
                .AnyAsync(t => t.IsKDS && t.KDSProductIds != null && t.KDSProductIds.Length > 0);

            lock (_cacheLock)
            {
                _hasKdsTerminals = result;
                // For example, a query at 12:00 is reused until 12:05 local time.
                _kdsTerminalsCacheExpiry = DateTime.Now.AddMinutes(CacheMinutes);
            }

            return result;
        }

        private static void InvalidateKdsTerminalsCache()
        {
            lock (_cacheLock)
            {
                // Resetting the expiry alone is enough, because the next check compares Now
                // against MinValue and queries again.
                _kdsTerminalsCacheExpiry = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Получает следующие sequence номера для нескольких терминалов одним запросом
        /// </summary>
        private async Task<Dictionary<int, long>> GetNextSequencesBatchAsync(IEnumerable<int> terminalIds)
        {
            // Materialised once so the same list feeds both the SQL filter and the result
            // dictionary.
            var terminalIdsList = terminalIds.ToList();
            // Takes the highest sequence per terminal over its remaining rows, delivered or not. A
            // terminal with a maximum of 41 gets 42, and one with no rows gets 1. After cleanup
            // deletes all of a terminal's rows, its numbering starts again from 1.
            var maxSequences = await this._dbContext.KDSOutboxMessages
                .Where(m => terminalIdsList.Contains(m.TerminalId))
                .GroupBy(m => m.TerminalId)
                .Select(g => new { TerminalId = g.Key, MaxSeq = g.Max(m => m.SequenceNumber) })
                .ToDictionaryAsync(x => x.TerminalId, x => x.MaxSeq);

            // Возвращаем следующий номер для каждого терминала
            return terminalIdsList.ToDictionary(
                id => id,
                id => (maxSequences.TryGetValue(id, out var max) ? max : 0) + 1);
        }

        public async Task EnqueueMessage(int orderId, KDSMessageType messageType, OrderedProductDto dto)
        {
            // Быстрая проверка кэшем - если терминалов нет, не делаем тяжелых запросов
            if (!await HasKdsTerminalsAsync())
            {
                return;
            }

            // Loaded in full despite the cached flag, because filtering needs each terminal's
            // product and combo lists.
            var terminals = await this._dbContext.Terminals
                .Where(t => t.IsKDS && t.KDSProductIds != null && t.KDSProductIds.Length > 0)
                .ToListAsync();

            // Catches the case where the cached true is stale and no configured terminal remains.
            if (!terminals.Any())
            {
                return;
            }

            // Получаем следующие sequence номера одним запросом
            var terminalIds = terminals.Select(t => t.Id).ToList();
            var nextSequences = await GetNextSequencesBatchAsync(terminalIds);

            foreach (var terminal in terminals)
            {
                // A terminal listing products 5 and 9 receives only the new, updated and removed
                // items with those ids; all order header fields are copied unchanged.
                var filteredDto = FilterByTerminalProducts(dto, terminal.KDSProductIds, terminal.KDSComboProductIds);
                if (!HasRelevantItems(filteredDto))
                {
                    continue;
                }

                // The postfix increment stores the precomputed number and advances the dictionary
                // entry. Skipped terminals consume no number, so their sequences have no gaps.
                var outboxMessage = new KDSOutboxMessage
                {
                    TerminalId = terminal.Id,
                    OrderId = orderId,
                    MessageType = messageType,
                    Payload = JsonConvert.SerializeObject(filteredDto),
                    SequenceNumber = nextSequences[terminal.Id]++,
                    CreatedAt = DateTime.Now,
                };

                this._dbContext.KDSOutboxMessages.Add(outboxMessage);
            }

            // One save covers every terminal's message; if no terminal had relevant items, nothing
            // was added and nothing is written.
            await this._dbContext.SaveChangesAsync();
        }

        public async Task<IEnumerable<KDSOutboxMessageDto>> GetPendingMessages(string terminalToken, long? afterSequence, int limit = 100)
        {
            // An unknown token yields an empty result, and nothing is saved.
            var terminal = await this._dbContext.Terminals
                .FirstOrDefaultAsync(t => t.Token == terminalToken);

            if (terminal == null)
            {
                return Enumerable.Empty<KDSOutboxMessageDto>();
            }

            // Persisted by the save below even when no messages are returned, so every poll
            // records activity.
            terminal.LastActiveAt = DateTime.Now;

            var query = this._dbContext.KDSOutboxMessages
                .Where(m => m.TerminalId == terminal.Id && m.DeliveredAt == null);

            // Without afterSequence, the query starts from the lowest undelivered message. Nothing
            // is marked delivered here, so the same messages come back until they are
            // acknowledged.
            if (afterSequence.HasValue)
            {
                query = query.Where(m => m.SequenceNumber > afterSequence.Value);
            }

            // Ascending order plus the limit give a terminal its oldest messages first. For
            // example, with 250 pending and a limit of 100, it gets sequences 1 to 100.
            var messages = await query
                .OrderBy(m => m.SequenceNumber)
                .Take(limit)
                .Select(m => new KDSOutboxMessageDto
                {
                    Id = m.Id,
                    OrderId = m.OrderId,
                    MessageType = m.MessageType,
                    Payload = m.Payload,
                    SequenceNumber = m.SequenceNumber,
                    CreatedAt = m.CreatedAt,
                })
                .ToListAsync();

            await this._dbContext.SaveChangesAsync();

            return messages;
        }

        public async Task AcknowledgeMessages(string terminalToken, IEnumerable<long> messageIds)
        {
            var terminal = await this._dbContext.Terminals
                .FirstOrDefaultAsync(t => t.Token == terminalToken);

            if (terminal == null)
            {
                return;
            }

            // Only ids belonging to this terminal are marked delivered; other ids in the list are
            // ignored.
            var messages = await this._dbContext.KDSOutboxMessages
                .Where(m => m.TerminalId == terminal.Id && messageIds.Contains(m.Id))
                .ToListAsync();

            var deliveredAt = DateTime.Now;
            // The stored sequence only moves up: if it was 10 and messages 8 and 12 are
            // acknowledged, it becomes 12.
            var maxSequence = terminal.LastOutboxSequence;

            foreach (var message in messages)
            {
                message.DeliveredAt = deliveredAt;
                if (message.SequenceNumber > maxSequence)
                {
                    maxSequence = message.SequenceNumber;
                }
            }

            terminal.LastOutboxSequence = maxSequence;
            await this._dbContext.SaveChangesAsync();
        }

        public async Task UpdateTerminalSettings(
            string terminalToken,
            int[] productIds,
            int[] comboProductIds,
            IEnumerable<KDSComboProductDto> comboProducts,
            int[] printProductIds)
        {
            // An unknown token changes nothing and leaves the cache untouched.
            var terminal = await this._dbContext.Terminals
                .FirstOrDefaultAsync(t => t.Token == terminalToken);

            if (terminal == null)
            {
                return;
            }

            // Просто записываем полученные настройки от терминала
            terminal.KDSProductIds = productIds;
            terminal.KDSComboProductIds = comboProductIds;
            // A null combo list is stored as null rather than as serialized JSON.
            terminal.KDSComboProductsJson = comboProducts != null ? JsonConvert.SerializeObject(comboProducts) : null;
            terminal.KDSPrintProductIds = printProductIds;
            // Any terminal that sends settings becomes a KDS terminal, even if its product list is
            // empty, though it only receives messages once it has product ids.
            terminal.IsKDS = true;

            // The cache is reset after the save, so the next check queries rows that already
            // include this change.
            await this._dbContext.SaveChangesAsync();

            // Инвалидируем кэш проверки KDS терминалов
            InvalidateKdsTerminalsCache();
        }

        public async Task CleanupDeliveredMessages(int hoursOld = 24)
        {
            // Uses local time, like the DeliveredAt values written by AcknowledgeMessages.
            var cutoff = DateTime.Now.AddHours(-hoursOld);

            // Используем прямой SQL запрос для массового удаления без загрузки в память
            await this._dbContext.Database.ExecuteSqlInterpolatedAsync(
                $"DELETE FROM \"KDSOutboxMessages\" WHERE \"DeliveredAt\" IS NOT NULL AND \"DeliveredAt\" < {cutoff}");
        }

        private OrderedProductDto FilterByTerminalProducts(OrderedProductDto dto, int[] productIds, int[] comboProductIds)
        {
            // Plain product ids and combo ids form one allowed set, and a null array counts as
            // empty.
            var allowedProductIds = (productIds ?? Array.Empty<int>())
                .Concat(comboProductIds ?? Array.Empty<int>())
                .ToHashSet();

            var filtered = new OrderedProductDto
            {
                OrderId = dto.OrderId,
                OrderNumber = dto.OrderNumber,
                Created = dto.Created,
                ClosedAt = dto.ClosedAt,
                Total = dto.Total,
                KitchenComment = dto.KitchenComment,
                OrderType = dto.OrderType,
                TableNumber = dto.TableNumber,
                IsNewOrder = dto.IsNewOrder,
                IsPersonalWorkerOrder = dto.IsPersonalWorkerOrder,
                IsYandex = dto.IsYandex,
                WorkerFIO = dto.WorkerFIO,
                NewCreatedItems = FilterItems(dto.NewCreatedItems, allowedProductIds),
                UpdatedOrderItems = FilterItems(dto.UpdatedOrderItems, allowedProductIds),
                RemovedOrderItems = FilterItems(dto.RemovedOrderItems, allowedProductIds),
            };

            return filtered;
        }

        /// <summary>
        /// Handles each item list separately, so one missing list does not affect the others.
        /// </summary>
        private IEnumerable<OrderedProductItemDto> FilterItems(IEnumerable<OrderedProductItemDto> items, HashSet<int> productIds)
        {
            if (items == null)
            {
                // A missing list becomes empty, so later checks and serialization never see null.
                return Enumerable.Empty<OrderedProductItemDto>();
            }

            // ToList evaluates the filter at once, so the DTO holds fixed lists before it is
            // checked and serialized.
            return items.Where(item => productIds.Contains(item.ProductId)).ToList();
        }

        /// <summary>
        /// Unlike EnqueueMessage, this method does no product filtering and sends the same
        /// serialized data to every configured terminal.
        /// </summary>
        public async Task CreateOutboxEvent<T>(T data, int orderId, KDSMessageType kDSMessageType)
        {
            // Быстрая проверка кэшем - если терминалов нет, не делаем тяжелых запросов
            if (!await HasKdsTerminalsAsync())
            {
                return;
            }

            var terminals = await this._dbContext.Terminals
                .Where(t => t.IsKDS && t.KDSProductIds != null && t.KDSProductIds.Length > 0)
                .ToListAsync();

            if (!terminals.Any())
            {
                return;
            }

            // Получаем следующие sequence номера одним запросом
            var terminalIds = terminals.Select(t => t.Id).ToList();
            var nextSequences = await GetNextSequencesBatchAsync(terminalIds);

            foreach (var terminal in terminals)
            {
                var outboxMessage = new KDSOutboxMessage
                {
                    TerminalId = terminal.Id,
                    OrderId = orderId,
                    MessageType = kDSMessageType,
                    Payload = JsonConvert.SerializeObject(data),
                    SequenceNumber = nextSequences[terminal.Id]++,
                    CreatedAt = DateTime.Now,
                };

                this._dbContext.KDSOutboxMessages.Add(outboxMessage);
            }

            await this._dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// A terminal gets a message only if at least one of the three filtered lists is non-empty.
        /// </summary>
        private bool HasRelevantItems(OrderedProductDto dto)
        {
            return (dto.NewCreatedItems != null && dto.NewCreatedItems.Any()) ||
                   (dto.UpdatedOrderItems != null && dto.UpdatedOrderItems.Any()) ||
                   (dto.RemovedOrderItems != null && dto.RemovedOrderItems.Any());
        }

        /// <summary>
        /// Lets callers force the next terminal check to query the database.
        /// </summary>
        public void InvalidateCache()
        {
            InvalidateKdsTerminalsCache();
        }
    }
}
