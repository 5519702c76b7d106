/*
 * Holds in memory the orders waiting for an external acceptance reply, keyed by order id, with
 * each entry carrying what is needed to build the reply request. AddOrder stores one model per
 * order id and logs it; GetAcceptedRequest later turns a model into the outgoing request.
 */
using System.Collections.Concurrent;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.WebApi.Stores;

public class ExternalWaitingOrderStore
{
    private readonly ILogger<ExternalWaitingOrderStore> _logger;
    
    public ConcurrentDictionary<int, OrderAcceptedModel> Orders { get; set; }

    public ExternalWaitingOrderStore(ILogger<ExternalWaitingOrderStore> logger)
    {
        _logger = logger;
        Orders = new ConcurrentDictionary<int, OrderAcceptedModel>();
    }

    public void AddOrder(int orderId,
        int serverId, string orderNumber, EOrderType eOrderType, bool success, int errorCode = 0, string errorMessage = "", int version = 0)
    {
        // serverId is stored as ArticulId and orderId as FoodPointOrderId, so the dictionary key
        // equals the model's FoodPointOrderId.
        var _new = new OrderAcceptedModel(orderNumber, serverId, orderId, eOrderType, success, errorCode, errorMessage, version);
        
        // Adding the same order id again replaces the earlier model, including its success and
        // error values.
        Orders.AddOrUpdate(orderId, _new, (key, old) => _new);

        _logger.LogInformation("Order {orderId} with number {OrderNumber} and with type {Type} added into wait list", orderId, orderNumber, eOrderType);
    }
}

public class OrderAcceptedModel
{
    public OrderAcceptedModel(string orderNumber, int articulId, int foodPointOrderId, EOrderType eOrderType, bool success, int errorCode, string errorMessage, int version)
    {
        OrderNumber = orderNumber;
        ArticulId = articulId;
        FoodPointOrderId = foodPointOrderId;
        Type = eOrderType;
        Success = success;
        ErrorMessage = errorMessage;
        Version = version;
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
    }

    /// <summary>
    /// The constructor does not set Accepted, so it starts as false, and GetAcceptedRequest does
    /// not copy it into the request.
    /// </summary>
    public bool Accepted { get; set; }
    public string OrderNumber { get; set; }
    public int ArticulId { get; set; }
    public int FoodPointOrderId { get; set; }
    public EOrderType Type { get; set; }
    public int Version { get; set; }
    public string ErrorMessage { get; set; }
    public int ErrorCode { get; set; }
    public bool Success { get; set; }

    /// <summary>
    /// ArticulId goes out as OrderId, and the order type is sent as the name of its enum member in
    /// Event.
    /// </summary>
    public OrderAcceptedRequest GetAcceptedRequest()
    {
        return new OrderAcceptedRequest
        {
            OrderId = ArticulId,
            OrderNumber = OrderNumber,
            FoodPointOrderId = FoodPointOrderId,
            Event = Type.ToString(),
            Version = Version,
            ErrorMessage = ErrorMessage,
            Success = Success,
            ErrorCode = ErrorCode
        };
    }
}
