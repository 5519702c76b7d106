/*
 * Aliases share values: Payed and Accepted equal Active (0), and Cancel equals Canceled (2). They
 * compare equal, and ToString may print either name.
 */
namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of a prepayment.
    /// </summary>
    public enum PrePaymentState
    {
        Active = 0,
        Used = 1,
        Canceled = 2,
        Refund = 3,
        Rejected = 4,
        Deleted = 5,
        CancelServed = 6,
        Cancel = Canceled,
        Payed = Active,
        Accepted = Active,
    }
}
