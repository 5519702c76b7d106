using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Extensions
{
    /// <summary>
    /// Order-source values the reports compare Order.ExternalOrder with.
    /// </summary>
    public static class ExternalOrderState
    {
        public const ExternalOrderType None = ExternalOrderType.NonExternalOrder;
    }
}
