/*
 * Declares per-item data for kitchen use: take-away flag, price, total, count, product, guest,
 * title, comment and print property. It requires ICloneable, so each implementer must supply
 * Clone.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using System;

namespace Telvidor.Application.Contract.Models.Common
{
    public interface IOrderItemKitchenData : ICloneable
    {
        bool IsTakeAway { get; set; }
        decimal Price { get; set; }
        decimal Total { get; set; }
        /// <summary>
        /// Count is decimal, not int, so fractional quantities fit.
        /// </summary>
        decimal Count { get; set; }
        int ProductId { get; set; }
        int GuestIdentity { get; set; }
        string ProductTitle { get; set; }
        string Comment { get; set; }
        PrintProductPropertyItem ProductPropertyItem { get; set; }
    }
}
