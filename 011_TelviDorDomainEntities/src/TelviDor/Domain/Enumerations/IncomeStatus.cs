namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Life stage of an income (goods received) document.
    /// </summary>
    public enum IncomeStatus
    {
        Active = 0,
        Accepted = 1,
        Canceled = 2,
        Opened = Active,
        FINISHED = Accepted,
    }
}
