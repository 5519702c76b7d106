/*
 * Maps an OrderType to display text: PreOrder gives the Hall text, RestOrder an empty string and
 * unlisted values Unknown. Table gives either the passed title, which may be null, or the fixed
 * Table text.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;

namespace TelviDor.Shared.Extenstions
{
    public static class EnumExtenstions
    {
        /// <summary>
        /// For a call with no argument, C# picks the parameterless overload, so this one runs only
        /// when a tableTitle is passed.
        /// </summary>
        public static string? FromOrderTypeToString(this OrderType orderType, string? tableTitle = null) => orderType switch
        {
            OrderType.Table => tableTitle,
            OrderType.TakeAway => OrderTypeStringConstants.TakeAway,
            OrderType.Deliver => OrderTypeStringConstants.Deliver,
            OrderType.PreOrder => OrderTypeStringConstants.Hall,
            OrderType.RestOrder => "",
            _ => OrderTypeStringConstants.Unknown,
        };

        public static string FromOrderTypeToString(this OrderType orderType) => orderType switch
        {
            OrderType.Table => OrderTypeStringConstants.Table,
            OrderType.TakeAway => OrderTypeStringConstants.TakeAway,
            OrderType.Deliver => OrderTypeStringConstants.Deliver,
            OrderType.PreOrder => OrderTypeStringConstants.Hall,
            OrderType.RestOrder => "",
            _ => OrderTypeStringConstants.Unknown,
        };

    }
}
