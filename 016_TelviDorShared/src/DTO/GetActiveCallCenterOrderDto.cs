/*
 * Active call-center order, combining order data with restaurant and outbox status. ErrorData
 * holds a code and message for a failed state.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO;

public class GetActiveCallCenterOrderDto
{
    public int ArticulId { get; set; }
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public string CustomerAddress { get; set; }
    public string CustomerPhoneNumber { get; set; }
    public string OrderNumber { get; set; }
    public decimal Total { get; set; }
    public int RestaurantId { get; set; }
    /// <summary>
    /// Int version number travelling with the order. Nothing here says how it is compared.
    /// </summary>
    public int Version { get; set; }
    public string RestaurantName { get; set; }
    public OrderType OrderType { get; set; }
    public CallCenterOrderOutboxStatus Status { get; set; }
    /// <summary>
    /// Nested error with an int code and a message. Nothing here forces it to be set.
    /// </summary>
    public GetActiveCallCenterOrderError ErrorData { get; set; }
}

public class GetActiveCallCenterOrderError
{
    public int Code { get; set; }
    public string Message { get; set; }
}
