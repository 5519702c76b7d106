/*
 * Holds the same three values as the synchronization modifier DTO: sync Guid, decimal quantity and
 * price.
 */
using System;

namespace Telvidor.Application.Contract.Models
{
    public class YandexOrderModifier
    {
        public Guid ModifierProductSyncId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }
}
