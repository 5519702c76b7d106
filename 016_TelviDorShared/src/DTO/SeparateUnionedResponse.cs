/*
 * Response telling the caller whether to reset the order.
 */
namespace TelviDor.Shared.DTO
{
    public class SeparateUnionedResponse
    {
        public bool ResetOrder { get; set; }
    }
}
