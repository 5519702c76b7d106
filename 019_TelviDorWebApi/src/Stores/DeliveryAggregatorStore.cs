/*
 * Keeps in memory the latest delivery-aggregator event for each order id, in a concurrent
 * dictionary that callers read and change directly through the public Events property.
 */
using System.Collections.Concurrent;

namespace TelviDor.WebApi.Stores;

public class DeliveryAggregatorEventStore
{
    private readonly ILogger<DeliveryAggregatorEventStore> _logger;
    public ConcurrentDictionary<int, DeliveryAggregatorModel> Events { get; set; }

    public DeliveryAggregatorEventStore(ILogger<DeliveryAggregatorEventStore> logger)
    {
        _logger = logger;
        Events = new();
    }

    public void AddEvent(int orderId, int onlineOrderId, string orderNumber, DeliveryAggregatorEventType eventType)
    {
        var _new = new DeliveryAggregatorModel(orderId, onlineOrderId, orderNumber, eventType);

        // A second event for the same order id replaces the stored model, so only the most recent
        // event type survives.
        Events.AddOrUpdate(orderId, _new, (key, old) => _new);

        _logger.LogInformation("Order {orderId} with number {OrderNumber} and with type {Type} added into DeliveryAggregator store", orderId, orderNumber, eventType);
    }
}

public class DeliveryAggregatorModel
{
    public DeliveryAggregatorModel(int orderId, int onlineOrderId, string orderNumber,
        DeliveryAggregatorEventType eventType)
    {
        OrderId = orderId;
        OnlineOrderId = onlineOrderId;
        EventType = eventType;
        OrderNumber = orderNumber;
    }

    /// <summary>
    /// The constructor does not set Accepted, so every new model starts with false here.
    /// </summary>
    public bool Accepted { get; set; }
    public int OrderId { get; set; }
    public int OnlineOrderId { get; set; }
    public string OrderNumber { get; set; }
    public DeliveryAggregatorEventType EventType { get; set; }
}
