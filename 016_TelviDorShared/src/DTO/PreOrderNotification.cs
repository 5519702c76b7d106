/*
 * Pre-order notification messages: accepted and canceled events that carry only the pre-order id,
 * a detailed notification, and the result of postponing one.
 */
using TelviDor.Domain.Entities;
using System;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// The constructor is the only way shown to set the id at creation; there is no parameterless
    /// constructor.
    /// </summary>
    public class PreOrderAcceptNotification
    {
        public PreOrderAcceptNotification(int preOrderId)
        {
            PreOrderId = preOrderId;
        }
        public int PreOrderId { get; set; }
    }

    public class PreOrderCanceledNotification
    {
        public PreOrderCanceledNotification(int preOrderId)
        {
            PreOrderId = preOrderId;
        }

        public int PreOrderId { get; set; }
    }

    /// <summary>
    /// Flattens the pre-order for display, giving the table and hall as titles and pre-payments as
    /// a single PrePaymentAmount.
    /// </summary>
    public class PreOrderNotificationDto
{
        public bool CanPostpone { get; set; }

        public int PreOrderId { get; set; }

        public DateTime ReservedAt { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public string CustomerAddress { get; set; }

        public OrderType OrderType { get; set; }

        public string TableTitle { get; set; }

        public string HallTitle { get; set; }

        public string Comment { get; set; }

        public decimal PrePaymentAmount { get; set; }

        public decimal Total { get; set; }
    }

    /// <summary>
    /// NextNotificationTime is the moment the postponed notification is due again.
    /// </summary>
    public class PreOrderPostponeResultDto
    {
        public int PreOrderId { get; set; }

        public DateTime NextNotificationTime { get; set; }
    }


}
