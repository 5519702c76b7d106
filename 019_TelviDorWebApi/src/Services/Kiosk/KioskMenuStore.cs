/*
 * Holds the latest kiosk menu snapshot; the volatile field makes each new assignment visible to
 * readers on other threads.
 */
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.WebApi.Services.Kiosk
{
    public class KioskMenuStore
    {
        private volatile KioskMenuSyncDto _menu;

        public KioskMenuSyncDto Menu
        {
            get => _menu;
            set => _menu = value;
        }
    }
}
