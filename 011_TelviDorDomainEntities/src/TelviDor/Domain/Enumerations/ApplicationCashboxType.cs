namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// How cash boxes are kept: one for all, one per shift opener, or one per user.
    /// </summary>
    public enum ApplicationCashboxType
    {
        Single = 0,
        Multiple = 1,
        UsersCashBox = 2,
    }
}
