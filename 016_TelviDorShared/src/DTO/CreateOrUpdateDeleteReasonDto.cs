/*
 * Carries a delete reason's title and active flag, its stock write-off and comment requirements,
 * and an account id.
 */
namespace TelviDor.Shared.DTO
{
    public class CreateOrUpdateDeleteReasonDto
    {
        public string Title { get; set; }

        public bool IsActive { get; set; }

        public bool ShouldWriteOffStock { get; set; }

        public bool RequireComment { get; set; }

        public int AccountId { get; set; }
    }
}
