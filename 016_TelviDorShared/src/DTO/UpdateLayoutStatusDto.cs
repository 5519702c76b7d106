/*
 * Carries the active flag for a layout.
 */
namespace TelviDor.Shared.DTO
{
    public class UpdateLayoutStatusDto
    {
        public bool IsActive { get; set; }
    }
}
