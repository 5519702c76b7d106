/*
 * Modes the application can run in: default, call center or food point.
 */
using TelviDor.Shared.Enumerations;

namespace TelviDor.WebApi.Models
{
    public enum ApplicationState
    {
        Default = 0,
        CallCenter = 1,
        FoodPoint = 2
    }
}
