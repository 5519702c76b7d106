/*
 * Line of a worker's personal order: product, price, count and total at five decimal places, a
 * group number, the worker who closed it, its state, and its creation, cooking-start and
 * completion times.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class WorkerPersonalOrderItem : BaseEntity
    {
        public WorkerPersonalOrder WorkerPersonalOrder { get; set; }
        public int WorkerPersonalOrderId { get; set; }

        public int ProductId { get; set; }

        [Column(TypeName = "decimal(16, 5)")] public decimal Price { get; set; }

        [Column(TypeName = "decimal(16, 5)")] public decimal Count { get; set; }

        /// <summary>
        /// Total is stored as given and is not computed here from Price and Count.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")] public decimal Total { get; set; }

        public int GroupNumber { get; set; }

        /// <summary>
        /// Официант закрывший этот item и в конечном пути приготовивший
        /// </summary>
        public int? WorkerId { get; set; }

        public DateTime Created { get; set; }
        public DateTime CompletedDate { get; set; }
        /// <summary>
        /// StartedCookingAt is nullable, while CompletedDate is not and holds DateTime.MinValue
        /// until it is set.
        /// </summary>
        public DateTime? StartedCookingAt { get; set; }
        public OrderItemState OrderItemState { get; set; }
        public Worker Worker { get; set; }
        public Product Product { get; set; }
    }
}
