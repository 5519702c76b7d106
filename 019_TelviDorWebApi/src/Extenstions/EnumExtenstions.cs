/*
 * Extension methods that map an OrderType value to a printer layout or to a display label. Switch
 * arms are tried top to bottom, so the printer mapping matches exact values before testing the
 * CallCenterDelivery flag, while the label mapping tests that flag first.
 */
using TelviDor.Domain.Entities;
using System;
using TelviDor.Infrastructure;
using TelviDor.Shared.Helpers;
using TelviDor.Shared.Models;
using TelviDor.WebApi.Services;

namespace TelviDor.WebApi.Extenstions
{
    public static class EnumExtenstions
    {
        /// <summary>
        /// A value equal to none of the four listed members but carrying the CallCenterDelivery
        /// flag, such as Hall combined with CallCenterDelivery, falls to the flag arm; anything
        /// else throws NotImplementedException.
        /// </summary>
        public static PrinterView FromOrderTypeToPrintViewEnum(this OrderType orderType)
        {
            return orderType switch
            {
                OrderType.Hall => PrinterView.Hall,
                OrderType.TakeAway => PrinterView.TakeAway,
                OrderType.QrCode => PrinterView.QrCode,
                OrderType.Delivery => PrinterView.Delivery,
                _ when orderType.HasFlag(OrderType.CallCenterDelivery) => PrinterView.CallCenterDelivery,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// QrCode orders are labelled as Hall, and Hall orders return tableTitle, which is null
        /// when the caller omits it; unmatched values give Unknown.
        /// </summary>
        public static string FromOrderTypeToString(this OrderType orderType, string tableTitle = null)
        {
            return orderType switch
            {
                _ when orderType.HasFlag(OrderType.CallCenterDelivery) => OrderTypeStringConstants.Deliver,
                OrderType.Delivery => OrderTypeStringConstants.Deliver,
                OrderType.TakeAway => OrderTypeStringConstants.TakeAway,
                OrderType.QrCode => OrderTypeStringConstants.Hall,
                OrderType.Hall => tableTitle,
                _ => OrderTypeStringConstants.Unknown
            };
        }
    }
}
