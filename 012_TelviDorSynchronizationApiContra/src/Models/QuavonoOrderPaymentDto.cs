namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Payment request for a linked order; OTP may be left null.
    /// </summary>
    public class QuavonoOrderPaymentDto
    {
        /// <summary>
        /// id заказа на evnoVik.
        /// </summary>
        public int SynchronizationOrderId { get; set; }

        /// <summary>
        /// ID заказа на Quavono.
        /// </summary>
        public int FoodPointOrderId { get; set; }

        /// <summary>
        /// Опциональный параметр в случае если отправки кода подтвержденя платежа через смс не произойдет.
        /// </summary>
        public string OTP { get; set; }
    }
}
