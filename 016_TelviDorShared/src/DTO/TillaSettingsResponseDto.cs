/*
 * Reports whether the integration is enabled.
 */
namespace TelviDor.Shared.DTO
{
    public class TillaSettingsResponseDto
    {
        public bool IsEnabled { get; set; }
    }
}
