/*
 * Extends the server activation data with its subscription plan.
 */
using TelviDor.Shared.Models;

namespace TelviDor.Shared.DTO
{
    public class ServerActivationDtoEx : ServerActivationDto
    {
        public Domain.Enumerations.SubscriptionPlan SubscriptionPlan { get; set; }
    }
}
