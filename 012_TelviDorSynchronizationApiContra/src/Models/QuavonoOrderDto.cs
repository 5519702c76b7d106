using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Payment-service order linked to a local synchronization order.
    /// </summary>
    public class QuavonoOrderDto
    {
        /// <summary>
        /// id-заказа evnoVik.
        /// </summary>
        public string EvnovikOrderId { get; set; }
        
        /// <summary>
        /// id-заказа quavono.
        /// </summary>
        public string QuavonoOrderId { get; set; }

        /// <summary>
        /// Ссылка на страницу с оплатой через quavono.
        /// </summary>
        public string CheckoutUrl { get; set; }

        /// <summary>
        /// Уникальная короткая ссылка для перенаправления на страницу оплаты через приложение quavono.
        /// </summary>
        public string ShortLink { get; set; }

        /// <summary>
        /// Время транзакции платежа.
        /// </summary>
        public DateTime TransactionTime { get; set; }
        
        /// <summary>
        /// Local synchronization order id, used to tie the payment order back to it.
        /// </summary>
        public int SynchronizationOrderId { get; set; }
    }
}
