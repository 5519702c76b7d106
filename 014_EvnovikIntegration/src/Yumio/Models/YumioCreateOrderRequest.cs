/*
 * Request body for creating or updating a Yumio delivery order, serialized by Newtonsoft with
 * property names as declared. It holds the comments, payment type, delivery address with
 * coordinates, client, delivery option and line items.
 */
using System.Collections.Generic;

namespace Evnovik.Integration.Yumio.Models
{

    public class YumioCreateOrderRequest
    {
        /// <summary>
        /// The null! initializers only silence nullable warnings; an unset member is still null
        /// and, under default Newtonsoft settings, is sent as JSON null.
        /// </summary>
        public string CommentToDestination { get; set; } = null!;
        public string CommentToOrigin { get; set; } = null!;
        public string PaymentType { get; set; } = null!;

        public YumioDeliveryAddressDto DeliveryAddress { get; set; } = null!;
        public YumioClientDto Client { get; set; } = null!;
        public YumioDeliveryOption DeliveryOption { get; set; } = null!;

        public IEnumerable<YumioOrderItemDto> Items { get; set; }
    }

    public class YumioOrderItemDto
    {
        public int ProductId { get; set; }
        public string ProductName { get; set; } = null!;
        public decimal Price { get; set; }
        public decimal Qty { get; set; }
        public decimal Amount { get; set; }
    }

    public class YumioDeliveryAddressDto
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string Address { get; set; } = null!;
        public string Entrance { get; set; } = null!;
        public string DoorPhone { get; set; } = null!;
        /// <summary>
        /// Nullable, so an unknown floor is sent as null rather than 0.
        /// </summary>
        public int? Floor { get; set; }
        public string Apartment { get; set; } = null!;
    }

    public class YumioClientDto
    {
        public string Phone { get; set; } = null!;
        public string Name { get; set; } = null!;
    }

    public class YumioDeliveryOption
    {
        public bool ProductPaid { get; set; }
    }


}
