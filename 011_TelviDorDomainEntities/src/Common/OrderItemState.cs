namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// Kitchen state of an order line. Cooking, Ready and Готов are other names the code uses for
    /// the same two states.
    /// </summary>
    public enum OrderItemState
    {
        None = 0,
        StartedCooking = 1,
        Completed = 2,
        Cooking = StartedCooking,
        Ready = Completed,
        Готов = Completed,
    }
}
