/*
 * Movement between two warehouses named by strings. It holds a raw int status and type, creation,
 * cancellation and acceptance times, a total, and its item lines.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SynchronizationMovement
    {
        public int Id { get; set; }
        
        public DateTime CreatedAt { get; set; }
        
        /// <summary>
        /// CanceledAt and AcceptedAt are nullable, so either event can be absent.
        /// </summary>
        public DateTime? CanceledAt { get; set; }
        
        public DateTime? AcceptedAt { get; set; }
        
        public int Status { get; set; }
        
        public int Type { get; set; }
        
        public string FromWarehouseComment { get; set; }
        
        public string FromWarehouse { get; set; }
        
        public string ToWarehouse { get; set; }
        
        /// <summary>
        /// Total is stored as given; it is not derived from item Quantity times Price in this type.
        /// </summary>
        public decimal Total { get; set; }
        
        public IEnumerable<SynchronizationMovementItem> SynchronizationMovementItems { get; set; }
    }

    /// <summary>
    /// Item line holding a decimal quantity and price for one ingredient id.
    /// </summary>
    public class SynchronizationMovementItem
    {
        public int Id { get; set; }
        
        public decimal Quantity { get; set; }
        
        public decimal Price { get; set; }
        
        public int IngredientId { get; set; }
    }
}
