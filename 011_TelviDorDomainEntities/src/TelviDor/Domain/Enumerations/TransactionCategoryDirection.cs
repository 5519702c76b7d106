namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Which transactions a category may be used for.
    /// </summary>
    public enum TransactionCategoryDirection
    {
        Both = 0,
        Income = 1,
        Outcome = 2,
    }
}
