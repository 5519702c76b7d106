/*
 * Gives out async mutual exclusion per string key, so that two flows holding the same key never
 * run at once. Rent and Return keep a shared reference-counted map from key to a one-slot
 * SemaphoreSlim. An entry is created on first use and removed when its last user returns it.
 * Releaser hands the slot back on Dispose. Only callers that share one instance of this class are
 * serialized against each other.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Kiosk
{
    public class KioskOrderLock
    {
        /// <summary>
        /// All access goes through lock(_entries). An entry stays in the map while any caller still
        /// waits on it, so every waiter uses the same semaphore.
        /// </summary>
        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        private class Entry
        {
            public SemaphoreSlim Semaphore { get; } = new SemaphoreSlim(1, 1);
            /// <summary>
            /// Counts holders plus waiters. Example: two callers rent "order:5", so it is 2. The
            /// first returns and it becomes 1, and the entry stays. The second returns, it reaches
            /// 0, and the key is removed.
            /// </summary>
            public int RefCount { get; set; }
        }

        private class Releaser : IDisposable
        {
            private readonly KioskOrderLock _owner;
            private readonly string _key;
            private readonly Entry _entry;
            private bool _disposed;

            public Releaser(KioskOrderLock owner, string key, Entry entry)
            {
                _owner = owner;
                _key = key;
                _entry = entry;
            }

            public void Dispose()
            {
                // The guard keeps a second Dispose from releasing the semaphore again and from
                // decrementing RefCount twice.
                if (_disposed)
                    return;

                _disposed = true;
                _entry.Semaphore.Release();
                _owner.Return(_key, _entry);
            }
        }

        /// <summary>
        /// The prefixes keep the two key spaces apart: idempotency id "5" gives "idem:5" and order
        /// 5 gives "order:5".
        /// </summary>
        public static string ForIdempotencyId(string idempotencyId) => $"idem:{ idempotencyId }";

        public static string ForOrder(int orderId) => $"order:{ orderId }";

        public async Task<IDisposable> AcquireAsync(string key, CancellationToken cancellationToken = default)
        {
            var entry = Rent(key);

            try
            {
                await entry.Semaphore.WaitAsync(cancellationToken);
            }
            catch
            {
                // If the wait is cancelled or throws, this undoes the Rent, so the entry cannot
                // stay in the map with a count that nobody will return.
                Return(key, entry);
                throw;
            }

            return new Releaser(this, key, entry);
        }

        public async Task<IDisposable> TryAcquireAsync(string key)
        {
            var entry = Rent(key);

            // A zero timeout returns at once and reports whether the slot was free.
            var acquired = await entry.Semaphore.WaitAsync(0);
            if (acquired) {
                return new Releaser(this, key, entry);
            }

            Return(key, entry);

            // Null means busy. Callers can still put this in a using block, because C# skips
            // Dispose for a null resource.
            return null;
        }

        private Entry Rent(string key)
        {
            lock (_entries) {
                if (!_entries.TryGetValue(key, out var entry)) {
                    entry = new Entry();
                    _entries[key] = entry;
                }

                entry.RefCount++;

                return entry;
            }
        }

        private void Return(string key, Entry entry)
        {
            lock (_entries) {
                entry.RefCount--;

                if (entry.RefCount == 0) {
                    _entries.Remove(key);
                }
            }
        }
    }
}
