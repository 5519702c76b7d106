/*
 * Modifier line for synchronization, holding decimal price and quantity and the modifier product's
 * sync Guid.
 */
using System;

namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationModifierOrderItemDto
    {
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public Guid ModifierProductSyncId { get; set; }
    }
}
