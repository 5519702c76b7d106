namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Delivery service an order is handed to.
    /// </summary>
    public enum DeliveryAggregatorType
    {
        None = 0,
        Yandex = 1,
        CourierLogistics = 2,
        Yumio = 3,
        Noor = 4,
        ClientOrders = 5,
    }
}
