/*
 * Outcomes of opening a session: Ok, PreviousSessionReplaced or LimitExceeded.
 */
namespace Telvidor.Application.Contract.Models
{
    public enum OpenSessionResult
    {
        Ok,
        PreviousSessionReplaced,
        LimitExceeded
    }
}
