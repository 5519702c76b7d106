/*
 * Maps each OrderType value to its display title from the localized resources, so the text follows
 * the resource culture. Any value outside the four listed falls back to the literal "UNKNOWN".
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Properties;

namespace TelviDor.WPF.Extenstions;

public static class LocalizationExtension
{
    public static string GetOrderTypeTitle(this OrderType orderType)
    {
        return orderType switch
        {
            OrderType.InInstitution => TelviDor.WPF.Properties.Resources.InInstitution,
            OrderType.TakeAway => TelviDor.WPF.Properties.Resources.Take_Away,
            OrderType.Deliver => TelviDor.WPF.Properties.Resources.Deliver,
            OrderType.Callcenter => TelviDor.WPF.Properties.Resources.CallCenter,
            _ => "UNKNOWN"
        };
    }
}
