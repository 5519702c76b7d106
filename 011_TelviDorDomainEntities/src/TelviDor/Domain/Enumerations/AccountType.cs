namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of account. The main cash box is 0 and the main card account 1.
    /// </summary>
    public enum AccountType
    {
        CashBox = 0,
        Card = 1,
        Collection = 2,
        Cash = CashBox,
    }
}
