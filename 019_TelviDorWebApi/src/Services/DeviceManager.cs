/*
 * Gates device logins against per-type limits and reports those limits. The limits come from
 * `GetAllPermissions`, cached in memory under one shared key. `CanLogin` compares the allowed
 * count with the devices online in `DeviceStore` plus the slots held in `ReservationStore`. If a
 * new mobile terminal passes, a slot is reserved for it. The limit getters map an OS family, or
 * the KDS flag, to a device type and look up its cached count.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Stores;
using Microsoft.Extensions.Caching.Memory;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{

    public class DeviceManager
    {
        private readonly IMemoryCache _memoryCache;
        private readonly IAppDeviceService _appDeviceService;
        private readonly ReservationStore _reservationStore;
        private readonly DeviceStore _deviceStore;
        /// <summary>
        /// Static, so one `CanLogin` check-and-reserve runs at a time across every `DeviceManager`
        /// instance, keeping two callers from taking the same last slot.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new(1, 1); // a mutex
        public DeviceManager(IMemoryCache memoryCache, IAppDeviceService appDeviceService, ReservationStore reservationStore, DeviceStore deviceStore)
        {
            _memoryCache = memoryCache;
            _appDeviceService = appDeviceService;
            _reservationStore = reservationStore;
            _deviceStore = deviceStore;
        }
        public async Task<bool> CanLogin(string terminalToken)
        {
            // Released in the finally block, so an exception from the cache or the stores cannot
            // leave later logins waiting forever.
            await _semaphore.WaitAsync();
            try
            {

                // Same cache key as `GetDevicesLimit`, so both read one cached list; the factory
                // sets no expiration on the entry.
                var appDevPermissions = await _memoryCache.GetOrCreateAsync("Cache_AppDevice", async entry =>
                 {
                     var t = await _appDeviceService.GetAllPermissions();
                     return t;
                 });

                // An empty or whitespace token means a POS login; any other token means a mobile
                // login.
                var requestedDeviceType = string.IsNullOrWhiteSpace(terminalToken) ? AppDeviceType.POS : AppDeviceType.Mobile;
                var maxDeviceCount = appDevPermissions.FirstOrDefault(t => t.DeviceType == requestedDeviceType).Count;
                var actualCount = _deviceStore.GetDeviceCount(requestedDeviceType);
                var reservedCount = _reservationStore.GetReservedCount(requestedDeviceType);

                // A terminal already online is let through even at the limit, since it is not a
                // new device.
                var tt_active = !string.IsNullOrWhiteSpace(terminalToken) && _deviceStore.CurrentTerminalIsOnline(terminalToken);
                // Example: limit 3, 2 online and 1 reserved gives 3 >= 3, so a new device is
                // refused.
                if (!tt_active && actualCount + reservedCount >= maxDeviceCount)
                {
                    return false;
                }

                if (!tt_active && requestedDeviceType == AppDeviceType.Mobile)
                {
                    // Holding a slot here makes the next check count this terminal before it shows
                    // up in `DeviceStore`.
                    _reservationStore.Reserve(terminalToken, requestedDeviceType);
                }

                return true;
            }
            finally
            {
                _semaphore.Release();
            }
        }


        public async Task<int> GetDeviceLimit(OSFamily oSFamily, bool isKDS)
        {
            var malist = await GetDevicesLimit();
            var device = FromOSFamiliyToDeviceType(oSFamily);
            // The KDS flag overrides whatever the OS family mapped to.
            if (isKDS)
            {
                device = AppDeviceType.KDS;
            }
            var ma = malist.FirstOrDefault(t => t.DeviceType == device);

            // A device type with no permission entry gets 65535, which works as an effectively
            // unlimited cap.
            return ma is null ? 65535 : ma.Count;
        }

        public async Task<int> GetKDSDeviceLimit()
        {
            var malist = await GetDevicesLimit();
            var device = AppDeviceType.KDS;
            var ma = malist.FirstOrDefault(t => t.DeviceType == device);

            return ma is null ? 65535 : ma.Count;
        }

        private async Task<IEnumerable<AppPermision>> GetDevicesLimit()
        {
            var appDevPermissions = await _memoryCache.GetOrCreateAsync("Cache_AppDevice", async entry =>
            {
                var t = await _appDeviceService.GetAllPermissions();
                return t;
            });
            return appDevPermissions;
        }

        private AppDeviceType FromOSFamiliyToDeviceType(OSFamily oSFamily)
        {
            // Android and any unlisted family count as mobile; only ChromeOS and Linux count as
            // POS.
            return oSFamily switch
            {
                OSFamily.Android => AppDeviceType.Mobile,
                OSFamily.ChromeOS or OSFamily.Linux => AppDeviceType.POS,
                _ => AppDeviceType.Mobile,
            };
        }
    }
}
