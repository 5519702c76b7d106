/*
 * Watches Entity Framework saves for changes that affect the kiosk menu and sends a SignalR
 * "KioskMenuChanged" message to all kiosk hub clients after a save succeeds. Before each save,
 * DetectMenuChanges scans the change tracker for product and photo changes and records the result
 * in _menuChanged. After the save, NotifyKiosksAsync sends only when that flag is set, and clears
 * it. A failed save clears the flag without sending. The flag is instance state carried from the
 * saving hook to the saved or failed hook.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.Kiosk
{
    public class KioskMenuChangeInterceptor : SaveChangesInterceptor
    {
        /// <summary>
        /// Product properties whose modification counts as a menu change; an edit limited to other
        /// product properties sends nothing.
        /// </summary>
        private static readonly string[] ProductKioskProperties =
        {
            nameof(Product.IsDeleted),
            nameof(Product.InSale),
            nameof(Product.Measure),
            nameof(Product.MeasureUnit),
            nameof(Product.SyncId)
        };

        private readonly IHubContext<KioskHub> _kioskHubContext;
        private readonly ILogger<KioskMenuChangeInterceptor> _logger;
        /// <summary>
        /// Set before a save, then read and cleared after it; while it is true, detection is
        /// skipped.
        /// </summary>
        private bool _menuChanged;

        public KioskMenuChangeInterceptor(
            IHubContext<KioskHub> kioskHubContext,
            ILogger<KioskMenuChangeInterceptor> logger)
        {
            _kioskHubContext = kioskHubContext;
            _logger = logger;
        }

        public override InterceptionResult<int> SavingChanges(
            DbContextEventData eventData,
            InterceptionResult<int> result)
        {
            DetectMenuChanges(eventData.Context);
            return base.SavingChanges(eventData, result);
        }

        public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
            DbContextEventData eventData,
            InterceptionResult<int> result,
            CancellationToken cancellationToken = default)
        {
            DetectMenuChanges(eventData.Context);
            return base.SavingChangesAsync(eventData, result, cancellationToken);
        }

        public override int SavedChanges(
            SaveChangesCompletedEventData eventData,
            int result)
        {
            NotifyKiosksAsync();
            return base.SavedChanges(eventData, result);
        }

        public override async ValueTask<int> SavedChangesAsync(
            SaveChangesCompletedEventData eventData,
            int result,
            CancellationToken cancellationToken = default)
        {
            await NotifyKiosksAsync();
            return await base.SavedChangesAsync(eventData, result, cancellationToken);
        }

        /// <summary>
        /// Clearing the flag here stops changes from a failed save from causing a message after the
        /// next successful save.
        /// </summary>
        public override void SaveChangesFailed(DbContextErrorEventData eventData)
        {
            _menuChanged = false;
            base.SaveChangesFailed(eventData);
        }

        public override Task SaveChangesFailedAsync(DbContextErrorEventData eventData, CancellationToken cancellationToken = default)
        {
            _menuChanged = false;
            return base.SaveChangesFailedAsync(eventData, cancellationToken);
        }

        private void DetectMenuChanges(DbContext context)
        {
            // An already set flag short-circuits the scan, so a second saving hook before the
            // outcome hook cannot reset it to false.
            if (context == null || _menuChanged) return;

            // Photos count when added or deleted, or when modified with PhotoPath among the
            // changed properties; other photo edits are ignored.
            _menuChanged = context.ChangeTracker.Entries<Product>().Any(IsProductChanged)
                || context.ChangeTracker.Entries<ProductPhoto>().Any(t =>
                    t.State == EntityState.Added || t.State == EntityState.Deleted
                    || (t.State == EntityState.Modified && t.Property(p => p.PhotoPath).IsModified));
        }

        private static bool IsProductChanged(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<Product> entry)
        {
            switch (entry.State)
            {
                case EntityState.Added:
                case EntityState.Deleted:
                    return true;
                case EntityState.Modified:
                    // Looks up properties by name. A Modified product whose only change is InSale
                    // returns true; one changed only outside the list returns false.
                    return ProductKioskProperties.Any(t => entry.Property(t).IsModified);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Clears the flag before sending, so a failed send is only logged and is not retried on
        /// the next save.
        /// </summary>
        private async Task NotifyKiosksAsync()
        {
            if (!_menuChanged) return;
            _menuChanged = false;

            try
            {
                await _kioskHubContext.Clients.All.SendAsync("KioskMenuChanged");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to notify kiosks about menu change");
            }
        }
    }
}
