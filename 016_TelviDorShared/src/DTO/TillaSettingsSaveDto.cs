/*
 * Carries the enabled flag to save.
 */
namespace TelviDor.Shared.DTO
{
    public class TillaSettingsSaveDto
    {
        public bool IsEnabled { get; set; }
    }
}
