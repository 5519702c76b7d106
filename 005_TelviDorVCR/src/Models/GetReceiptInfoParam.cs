/*
 * Pairs an Id with a receipt number, both held as strings.
 */
namespace TelviDor.VCR.Models
{
    public class GetReceiptInfoParam
    {
        public string Id { get; set; }
        public string ReceiptNo { get; set; }
    }
}
