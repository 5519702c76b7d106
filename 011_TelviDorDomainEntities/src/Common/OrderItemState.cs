namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// Kitchen state of an order line. Rows in state 1 became 2 when StartedCooking was put in.
    /// Cooking, Ready and Готов are other names the code uses for the same states.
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
