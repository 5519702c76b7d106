/*
 * Carries the service charge percentage to set.
 */
namespace TelviDor.Shared.DTO
{
    public class SetServicePercentageDto
    {
        public decimal ServicePercentage { get; set; }
    }
}
