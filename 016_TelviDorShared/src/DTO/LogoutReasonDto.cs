/*
 * Carries the reason text for a logout; it is null unless set.
 */
namespace TelviDor.Shared.DTO
{
    public class LogoutReasonDto
    {
        public string Reason { get; set; } = null;
    }
}
