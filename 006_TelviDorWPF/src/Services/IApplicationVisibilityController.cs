/*
 * Read-only flags for the application mode and the features it shows, plus a settable
 * synchronization type.
 */
using TelviDor.Shared.Enumerations;

namespace TelviDor.WPF.Services
{
    public interface IApplicationVisibilityController
    {
        bool IsApplicationWorksLikeCallCenter { get; }
        bool IsFoodPoint { get; }
        bool IsDefault { get; }
        bool ShowCallCenterNavigationButton { get; }
        bool CanUseCashbackSystem { get; }

        SynchronizationType ApplicationSynchronizationType { get; set; }
    }
}
