/*
 * Holds a single flag that says whether synchronization is allowed.
 */
namespace TelviDor.Shared.DTO;

public class SynchronizationSettingDto
{
    public bool CanSync { get; set; }
}
