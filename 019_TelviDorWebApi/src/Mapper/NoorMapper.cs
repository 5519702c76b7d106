/*
 * Builds the delivery-evaluation request for the Noor models from one of two inputs: stored order
 * entities with their customer and address, or an incoming order-create DTO. Both overloads fill
 * the same address, client, comment, payment and item fields. Both rely on productDict, keyed by
 * local product id, whose Item1 gives the product name and Item2 the product id sent out.
 * Coordinates pass through ParseLocation, which throws on text it cannot read. Items is a deferred
 * Select, so the dictionary lookups run only when the request's items are enumerated.
 */
using System;
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models.Noor;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Mapper
{
    public static class NoorMapper
    {

        /// <summary>
        /// Each line amount is computed here as Price × Count. For example, price 12000 with count
        /// 2 gives 24000. A product id missing from productDict throws KeyNotFoundException when
        /// Items is enumerated. Items with a zero count are kept.
        /// </summary>
        public static NoorEvalRequest MapToNoorEvalRequest(
            IEnumerable<OrderItem> orderItems,
            Customer customer,
            CustomerAddress customerAddress,
            DeliveryDetail deliveryDetail,
            Dictionary<int, (string, int)> productDict)
        {
            return new NoorEvalRequest
            {
                DeliveryAddress = new DeliveryAddressDto
                {
                    Address = customerAddress.Address,
                    Floor = int.TryParse(customerAddress.FlatNumber, out var result) ? (int?)result : null,
                    DoorPhone = customerAddress.FlatNumber,
                    Entrance = customerAddress.Entrance,
                    Latitude = ParseLocation(customerAddress.Location.Latitude),
                    Longitude = ParseLocation(customerAddress.Location.Longitude)
                },
                Client = new ClientDto { Name = customer.FIO, Phone = customer.PhoneNumber },
                CommentToDestination = deliveryDetail.CommentToDestination,
                CommentToOrigin = deliveryDetail.CommentToOrigin,
                PaymentType = deliveryDetail.PaymentType,
                Items = orderItems.Select(t => new BaseOrderItemRequest
                {
                    Amount = t.Price * t.Count,
                    Price = t.Price,
                    ProductId = productDict[t.ProductId].Item2,
                    ProductName = productDict[t.ProductId].Item1,
                    Qty = t.Count
                }),
                DeliveryOption = new DeliveryOptionsDto
                {
                    ProductPaid = deliveryDetail.ProductPaid
                }
            };
        }

        /// <summary>
        /// Unlike the entity overload, this one drops items with Count ≤ 0 and uses each item's
        /// given Total as Amount instead of recomputing it.
        /// </summary>
        public static NoorEvalRequest MapToNoorEvalRequest(this IOrderCreateDto orderCreateDto, Dictionary<int, (string, int)> productDict)
        {
            return new NoorEvalRequest
            {
                DeliveryAddress = new DeliveryAddressDto
                {
                    Address = orderCreateDto.CustomerOrderDto.CustomerAddress,
                    Floor = int.TryParse(orderCreateDto.CustomerOrderDto.FlatNumber, out var result) ? (int?)result : null,
                    DoorPhone = orderCreateDto.CustomerOrderDto.FlatNumber,
                    Entrance = orderCreateDto.CustomerOrderDto.Entrance,
                    Latitude = ParseLocation(orderCreateDto.CustomerOrderDto.Latitude),
                    Longitude = ParseLocation(orderCreateDto.CustomerOrderDto.Longitude)
                },
                Client = new ClientDto { Name = orderCreateDto.CustomerOrderDto.CustomerName, Phone = orderCreateDto.CustomerOrderDto.CustomerPhoneNumber },
                CommentToDestination = orderCreateDto.DeliveryAggregator.CommentToDestination,
                CommentToOrigin = orderCreateDto.DeliveryAggregator.CommentToOrigin,
                PaymentType = orderCreateDto.DeliveryAggregator.PaymentType,
                Items = orderCreateDto.OrderItems.Where(t=>t.Count > 0).Select(t => new BaseOrderItemRequest
                    {
                        Amount = t.Total,
                        Price = t.Price,
                        ProductId = productDict[t.ProductId].Item2,
                        ProductName = productDict[t.ProductId].Item1,
                        Qty = t.Count
                    }),
                DeliveryOption = new DeliveryOptionsDto
                {
                    ProductPaid = orderCreateDto.DeliveryAggregator.ProductPaid
                }
            };
        }

        /// <summary>
        /// Commas are turned into dots before an invariant-culture parse, so "41,31" and "41.31"
        /// both give 41.31. Text that still fails to parse throws FormatException with the value in
        /// the message. A null value throws at Replace.
        /// </summary>
        private static double ParseLocation(string value)
        {
            if (double.TryParse(
                value.Replace(",", "."),
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out var result))
            {
                return result;
            }
            else
            {
                throw new FormatException($"Не удалось преобразовать '{value}' в double");
            }
        }
    }
}
