/*
 * Converts the program's order data into request objects for the Yumio delivery integration.
 * MapToEvalRequest builds a pricing-evaluation request that carries only the destination street
 * and coordinates. MapToOrderRequest builds a create-order request from stored entities, and
 * MapToCreateRequest builds the same shape from an incoming order DTO. Both create-order mappers
 * skip items whose count or price is not positive, and they take each product's name and id from a
 * dictionary the caller supplies. Coordinates in both create-order mappers go through
 * ParseLocation, which accepts a comma or a dot as the decimal separator and throws on text it
 * cannot read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evnovik.Integration.Yumio.Models;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Mapper
{
    public static class YumioMapper
    {
        /// <summary>
        /// CustomerOrderDto is read without a null check, so a missing customer part fails here
        /// with a NullReferenceException. Latitude and longitude are copied as given, with no
        /// parsing.
        /// </summary>
        public static YumioEvalRequest MapToEvalRequest(this IOrderCreateDto orderCreateDto)
        {
            return new YumioEvalRequest()
            {
                AddressTo = new YumiooEvalAddressDto()
                {
                    Street = orderCreateDto.CustomerOrderDto.CustomerAddress,
                    Latitude = orderCreateDto.CustomerOrderDto.Latitude,
                    Longitude = orderCreateDto.CustomerOrderDto.Longitude
                }
            };
        }

        /// <summary>
        /// productDict maps an order item's ProductId to a (name, external id) pair: Item1 becomes
        /// ProductName and Item2 becomes ProductId. Items is a deferred LINQ query, so a missing
        /// key raises KeyNotFoundException when Items is enumerated, not when this method returns.
        /// </summary>
        public static YumioCreateOrderRequest MapToOrderRequest(IEnumerable<OrderItem>       orderItems,
                                                                Customer                    customer,
                                                                CustomerAddress             customerAddress,
                                                                DeliveryDetail              deliveryDetail,
                                                                Dictionary<int, (string, int)> productDict)
        {
            return new YumioCreateOrderRequest()
            {
                DeliveryAddress = new YumioDeliveryAddressDto()
                {
                    Address   = customerAddress.Address,
                    Floor     = int.TryParse(customerAddress.FlatNumber, out var flatNumber) ? (int?) flatNumber : null,
                    DoorPhone = customerAddress.FlatNumber,
                    Entrance  = customerAddress.Entrance,
                    Latitude  = ParseLocation(customerAddress.Location.Latitude),
                    Longitude = ParseLocation(customerAddress.Location.Longitude)
                },
                Client = new YumioClientDto()
                {
                    Name   =customer.FIO,
                    Phone = customer.PhoneNumber,
                },
                CommentToDestination = deliveryDetail.CommentToDestination,
                CommentToOrigin      = deliveryDetail.CommentToOrigin,
                PaymentType          = deliveryDetail.PaymentType,
                Items = orderItems.Where(t => t.Count > 0).Where(t => t.Price > 0)
                                  .Select(t => new YumioOrderItemDto()
                                  {
                                      Amount    = t.Price * t.Count,
                                      Price     = t.Price,
                                      ProductId = productDict[t.ProductId].Item2,
                                      ProductName = productDict[t.ProductId].Item1,
                                      Qty = t.Count,
                                  }),
                DeliveryOption = new YumioDeliveryOption()
                {
                    ProductPaid = deliveryDetail.ProductPaid
                }
            };
        }
        
        /// <summary>
        /// DeliveryAggregator and CustomerOrderDto are checked first because every field below
        /// dereferences them. OrderItems is not checked.
        /// </summary>
        public static YumioCreateOrderRequest MapToCreateRequest(this IOrderCreateDto orderCreateDto, Dictionary<int, (string, int)> productDict)
        {
            if (orderCreateDto.DeliveryAggregator == null)
            {
                throw new ArgumentNullException("orderCreateDto.DeliveryAggregator is null");
            }
            if (orderCreateDto.CustomerOrderDto == null)
            {
                throw new ArgumentNullException("orderCreateDto.CustomerOrderDto is null");
            }

            return new YumioCreateOrderRequest()
            {
                DeliveryAddress = new YumioDeliveryAddressDto()
                {
                    Address   = orderCreateDto.CustomerOrderDto.CustomerAddress,
                    Floor     = int.TryParse(orderCreateDto.CustomerOrderDto.FlatNumber, out var flatNumber) ? (int?) flatNumber : null,
                    DoorPhone = orderCreateDto.CustomerOrderDto.FlatNumber,
                    Entrance  = orderCreateDto.CustomerOrderDto.Entrance,
                    Latitude  = ParseLocation(orderCreateDto.CustomerOrderDto.Latitude),
                    Longitude = ParseLocation(orderCreateDto.CustomerOrderDto.Longitude)
                },
                Client = new YumioClientDto()
                {
                    Name  =orderCreateDto.CustomerOrderDto.CustomerName,
                    Phone = orderCreateDto.CustomerOrderDto.CustomerPhoneNumber,
                },
                CommentToDestination = orderCreateDto.DeliveryAggregator.CommentToDestination,
                CommentToOrigin      = orderCreateDto.DeliveryAggregator.CommentToOrigin,
                PaymentType          = orderCreateDto.DeliveryAggregator.PaymentType,
                Items = orderCreateDto.OrderItems.Where(t => t.Count > 0).Where(t => t.Price > 0)
                                      .Select(t => new YumioOrderItemDto()
                                      {
                                          Amount    = t.Total,
                                          Price     = t.Price,
                                          ProductId = productDict[t.ProductId].Item2,
                                          ProductName = productDict[t.ProductId].Item1,
                                          Qty = t.Count,
                                      }),
                DeliveryOption = new YumioDeliveryOption()
                {
                    ProductPaid = orderCreateDto.DeliveryAggregator.ProductPaid
                }
            };
        }

        /// <summary>
        /// Every comma becomes a dot before the parse with the invariant culture, so "55,75" reads
        /// as 55.75. A null value fails in Replace before the parse is reached. Unparseable text
        /// throws a FormatException that includes the value.
        /// </summary>
        private static double ParseLocation(string value)
        {
            if (double.TryParse(value.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            throw new FormatException($"Не удалось преобразовать '{value}' в double");
        }
        
        /// <summary>
        /// Unlike ParseLocation, blank or unparseable input returns 0 instead of throwing. A
        /// missing coordinate therefore cannot be told apart from a real zero.
        /// </summary>
        public static double ParseLocationSafe(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }
            if (double.TryParse(value.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            return 0;
        }
    }
}
