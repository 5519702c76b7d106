/*
 * Declares internal helper types next to an empty part of the partial OrderOperationService class.
 * One is a product id and decimal quantity pair with value equality, one is a flat set of order
 * fields, and one holds the outcome of handling a unioned order and reports a single order id from
 * it.
 */
using Telvidor.Application.Contract;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Exceptions;
using TelviDor.Shared.Responses;
using Mapster;
using Microsoft.EntityFrameworkCore;
using System;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
    }

    /// <summary>
    /// Pairs a product id with a decimal quantity; two instances count as equal only when both the
    /// id and the quantity match.
    /// </summary>
    internal class ProductAndCount
    {
        public ProductAndCount(int productId, decimal count)
        {
            ProductId = productId;
            Count = count;
        }

        public int ProductId { get; set; }
        public decimal Count { get; set; }

        public override bool Equals(object obj)
        {
            var other = (ProductAndCount)obj;
            return other.Count == this.Count && other.ProductId == this.ProductId;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal pairs land in the same bucket
        /// of a hashed collection.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(ProductId, Count);
    }

    /// <summary>
    /// Flat record of order fields: id, close times, cancel, tax, restore, split and union flags,
    /// service percentage, and nullable group, main-order and table links.
    /// </summary>
    internal class OrderMin
    {
        public int Id { get; set; }
        public DateTime Closed { get; set; }
        public DateTime WorkerShiftClosedAt { get; set; }
        public bool IsCanceled { get; set; }
        public bool SendedToTax { get; set; }
        public bool IsYandex { get; set; }
        public bool Restored { get; set; }
        public decimal ServicePercentage { get; set; }
        public int? ProductGroupId { get; set; }
        public bool IsSplitted { get; set; }
        public bool IsUnioned { get; set; }
        public int? UnionedMainOrderId { get; set; }
        public int? TableId { get; set; }
        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
        public OrderType OrderType { get; set; }
    }

    /// <summary>
    /// Holds the outcome of handling a unioned order as a created-order response, an updated-order
    /// response, or both.
    /// </summary>
    internal class UnionedOrderHandleResponse
    {
        /// <summary>
        /// When OrderCreatedResponse is set it wins; otherwise the id comes from
        /// OrderUpdatedResponse.
        /// </summary>
        public int OrderId => OrderCreatedResponse == null ? OrderUpdatedResponse.OrderId : OrderCreatedResponse.OrderId;
        public IOrderUpdateResponse OrderUpdatedResponse { get; set; }
        public IOrderResponse OrderCreatedResponse { get; set; }
    }
}
