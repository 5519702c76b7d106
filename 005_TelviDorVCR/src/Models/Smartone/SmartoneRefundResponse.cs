/*
 * Refund reply with exactly the fields and success check of a sale reply.
 */
namespace TelviDor.VCR.Models.Smartone
{
    public class SmartoneRefundResponse: SmartoneSaleResponse
    {
    }
}
