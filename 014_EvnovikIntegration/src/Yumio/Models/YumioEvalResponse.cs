/*
 * Estimated delivery price, returned inside the Yumio envelope's Value.
 */
namespace Evnovik.Integration.Yumio.Models
{
    public class YumioEvalResponse
    {
        public decimal DeliveringPrice {  get; set; }
    }
}
