/*
 * Queues synchronization records through a SynchronizationBuilder and persists them.
 */
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Builder;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace TelviDor.WebApi.Services
{
    public interface ISynchronizationModelCreator
    {
        /// <summary>
        /// Exposes the builder the Create methods feed.
        /// </summary>
        SynchronizationBuilder Builder { get; }

        /// <summary>
        /// Persists whatever has been built so far.
        /// </summary>
        Task SaveBuilded();

        /// <summary>
        /// Each Create overload records the caller's line number automatically, like the builder's
        /// own adders, with separate overloads for single entities and collections.
        /// </summary>
        Task CreateModelAsPost<T>(T model, [CallerLineNumber] int lineNumber = 0) where T : SyncBase;

        Task CreateModelAsPost<T>(IEnumerable<T> collection, [CallerLineNumber] int lineNumber = 0) where T : SyncBase;

        Task CreateModelAsDelete<T>(T model, [CallerLineNumber] int lineNumber = 0) where T : SyncBase;

        Task CreateModelAsDelete<T>(IEnumerable<T> collection, [CallerLineNumber] int lineNumber = 0) where T : SyncBase;

        /// <summary>
        /// Telegram settings get a dedicated method outside the generic Post and Delete path.
        /// </summary>
        Task CreateTelegramSetting(TelegramSettingSync telegramSetting);
    }
}
