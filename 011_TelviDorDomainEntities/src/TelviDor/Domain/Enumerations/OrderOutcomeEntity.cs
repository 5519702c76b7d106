namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Which document an order outcome was written for.
    /// </summary>
    public enum OrderOutcomeEntity
    {
        Order = 0,
        WorkerPersonalOrder = 1,
    }
}
