/*
 * Reads the synchronization type and the call-centre flag once from the injected value provider
 * when the object is built, and exposes them together with flags derived from them.
 */
using TelviDor.Shared;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Models;

namespace TelviDor.WebApi.Services;

public class ApplicationStateProvider : IApplicationStateProvider
{
    private readonly IRegEditValueProvider _regEditValueProvider;

    /// <summary>
    /// Both values are set only in the constructor, so later changes in the provider are not seen
    /// by this instance.
    /// </summary>
    public ApplicationState ApplicationState { get; private set; }
    public SynchronizationType SynchronizationType { get; private set; }
    public bool IsCallCenter => ApplicationState == ApplicationState.CallCenter;
    public string OrgType => OrganizationTypeHelper.DetermineTypeByType(SynchronizationType);
    /// <summary>
    /// Outcomes are allowed only when both conditions hold, so an Aggregator type or the CallCenter
    /// state turns them off.
    /// </summary>
    public bool CanMakeOutcome => SynchronizationType != SynchronizationType.Aggregator && !IsCallCenter;

    public ApplicationStateProvider(IRegEditValueProvider regEditValueProvider)
    {
        _regEditValueProvider = regEditValueProvider;

        var type = _regEditValueProvider.GetApplicationSynchronizationType();

        SynchronizationType = OrganizationTypeHelper.DetermineTypeByString(type);

        ApplicationState = _regEditValueProvider.IsCallCenter ? ApplicationState.CallCenter : ApplicationState.FoodPoint;
    }
}
