/*
 * Pairs an order id with an OTP value for a QR payment.
 */
namespace TelviDor.Shared.Models
{
    public class QrOrderQuavonoPayment
    {
        public int OrderId { get; set; }
        public string OTP { get; set; }
    }
}
