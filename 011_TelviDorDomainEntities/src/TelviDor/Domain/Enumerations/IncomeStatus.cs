namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of an income (goods received) document. An income is in effect from the start (0, also
    /// for incomes stored before the status existed) until it is canceled.
    /// </summary>
    public enum IncomeStatus
    {
        Active = 0,
        Canceled = 1,
        Accepted = Active,
        Opened = Active,
        FINISHED = Active,
    }
}
