/*
 * Delivery details attached to an Order through OrderId: eats id, platform, cancel comment,
 * discriminator, change amount, courier arrival, handover and client delivery times, and a pickup
 * code. Courier is a separate plain class with a car title and plate number. Its Clone copies both
 * fields.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    public class Courier
    {
        public string CarTittle { get; set; }
        public string CarPlateNumber { get; set; }

        /// <summary>
        /// Strings are immutable, so sharing them with the new Courier keeps the copy independent
        /// of the source.
        /// </summary>
        public Courier Clone()
        {
            return new Courier { CarPlateNumber = this.CarPlateNumber, CarTittle = this.CarTittle };
        }
    }
    public class YandexOrderDetail : BaseEntity
    {
        public string EatsId { get; set; }
        public string Platform { get; set; }
        public string CancelComment { get; set; }
        public YandexDiscriminator Discriminator { get; set; }

        /// <summary>
        /// Change is kept at decimal(16, 5), like the other money amounts in these entities.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Change { get; set; }

        public int OrderId { get; set; }
        public Order Order { get; set; }
        /// <summary>
        /// Время прихода курьера в ресторан
        /// </summary>
        public DateTime? CourierArrivementDate { get; set; }
        /// <summary>
        /// Время передачи заказа курьеру
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        /// <summary>
        /// Время доставки заказа клиенту
        /// </summary>
        public DateTime? ClientArrivementDate { get; set; }
        
        /// <summary>
        /// Код получения в случае самовывоза
        /// </summary>
        public string PickupCode { get; set; }
    }
}
