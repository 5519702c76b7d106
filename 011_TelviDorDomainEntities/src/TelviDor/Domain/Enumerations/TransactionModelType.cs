namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// What TransactionModelId of a transaction points at.
    /// </summary>
    public enum TransactionModelType
    {
        Default = 0,
        Order = 1,
        PrePayment = 2,
        PayingDebt = 3,
        OrderReturn = 4,
        WorkerShift = 5,
        Provider = 6,
        Ingredient = 7,
        OrderReturned = OrderReturn,
    }
}
