/*
 * Carries the input for a price evaluation: comments, payment type, order type, client, delivery
 * option, address and items. Client, DeliveryOption and DeliveryAddress start as new empty
 * objects, so they are non-null on a fresh instance. Items starts null until it is assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    public class NoorEvalRequest
    {
        public string CommentToDestination { get; set; }
        public string CommentToOrigin { get; set; }
        public string PaymentType { get; set; }

        public int OrderType { get; set; }

        public ClientDto Client { get; set; } = new ClientDto();
        public DeliveryOptionsDto DeliveryOption { get; set; } = new DeliveryOptionsDto();

        public DeliveryAddressDto DeliveryAddress { get; set; } = new DeliveryAddressDto();

        public IEnumerable<BaseOrderItemRequest> Items { get; set; }
    }

    public sealed class ClientDto
    {
        public string Phone { get; set; }
        public string Name { get; set; }
    }

    public sealed class DeliveryOptionsDto
    {
        public bool ProductPaid { get; set; }
    }
}
