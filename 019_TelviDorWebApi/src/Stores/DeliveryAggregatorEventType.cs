/*
 * Lists the delivery aggregator event kinds. StatusChanged has the value 0, is the only member,
 * and is the enum default.
 */
namespace TelviDor.WebApi.Stores
{
    public enum DeliveryAggregatorEventType
    {
        StatusChanged,
    }
}
