/*
 * Cashback outcomes with fixed integers; Success is 0, which is also the default value.
 */
namespace TelviDor.Shared.Responses
{
    public enum CashbackStatus
    {
        Success=0,
        InvalidToken=1,
        InsufficientFunds=2,
        Error=3
    }
}
