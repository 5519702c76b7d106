using System;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Order plus an optional one-time code, sent to create the order and pay in one call.
    /// </summary>
    public class CreateAndPayQuavonoOrderDto
    {
        public OrderDto Order { get; set; }
        public string OTP { get; set; }
    }
    
    /// <summary>
    /// Result of the combined create-and-pay call: links for the payer and the payment details.
    /// </summary>
    public class QuavonoCreateAndPayResponse
    {
        /// <summary>
        /// id-заказа quavono.
        /// </summary>
        public string QuavonoOrderId { get; set; }
        
        /// <summary>
        /// id-заказа evnoVik.
        /// </summary>
        public string EvnovikOrderId { get; set; }

        /// <summary>
        /// Ссылка на страницу с оплатой через quavono.
        /// </summary>
        public string CheckoutUrl { get; set; }

        /// <summary>
        /// Уникальная короткая ссылка для перенаправления на страницу оплаты через приложение quavono.
        /// </summary>
        public string ShortLink { get; set; }
        
        /// <summary>
        /// Уникальный id транзакции на стороне quavono.
        /// </summary>
        public string Transaction { get; set; }
        
        /// <summary>
        /// id заказа на evnoVik.
        /// </summary>
        public int OrderId { get; set; }
        
        /// <summary>
        /// Id платежа на стороне quavono.
        /// </summary>
        public int PaymentId { get; set; }
        
        /// <summary>
        /// Платёжная система.
        /// </summary>
        public string PaymentSystem { get; set; }

        /// <summary>
        /// Тип карты.
        /// </summary>
        public string CardType { get; set; }

        /// <summary>
        /// Время оплаты.
        /// </summary>
        public DateTime PaymentTime { get; set; }

        /// <summary>
        /// Статус платежа.
        ///
        /// Enum ['success', 'failed'] : string
        /// </summary>
        public string PaymentStatus { get; set; }
    }
}
