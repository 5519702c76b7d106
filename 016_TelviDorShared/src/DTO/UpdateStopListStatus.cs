/*
 * Stop-list status update: an active flag and a remainder, both set by the constructor.
 */
namespace TelviDor.Shared.DTO
{
    public class UpdateStopListStatus
    {
        public UpdateStopListStatus(bool isActive, decimal remainder)
        {
            IsActive = isActive;
            Remainder = remainder;
        }

        public decimal Remainder { get; set; }
        public bool IsActive { get; set; }
    }
}
