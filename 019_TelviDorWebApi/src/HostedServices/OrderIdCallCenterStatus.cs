/*
 * Pairs an order id with its call-center status; the constructor sets both, and both stay writable
 * afterwards.
 */
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.WebApi.HostedServices;

internal class OrderIdCallCenterStatus
{
    public OrderIdCallCenterStatus(int orderId, GetCallCenterOrderStatus status)
    {
        OrderId = orderId;
        Status = status;
    }

    public int OrderId { get; set; }
    public GetCallCenterOrderStatus Status { get; set; }
}
