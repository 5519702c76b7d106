/*
 * Exposes the mode the application runs in, flags for call-center mode and for whether outcomes
 * can be made, the synchronization type and the organization type string.
 */
using TelviDor.Shared.Enumerations;
using TelviDor.WebApi.Models;

namespace TelviDor.WebApi.Services
{
    public interface IApplicationStateProvider
    {
        ApplicationState ApplicationState { get; }
        bool IsCallCenter { get; }
        bool CanMakeOutcome { get; }
        SynchronizationType SynchronizationType { get; }
        string OrgType { get; }
    }
}
