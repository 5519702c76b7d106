/*
 * Extends the shared order summary with a single ready flag.
 */
namespace TelviDor.Shared.DTO
{
    public class HallOrderDTO : OrderBaseDTO
    {
        public bool IsReady { get; set; }
    }
}
