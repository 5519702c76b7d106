/*
 * Abstract Entity Framework base for order lines. It holds product, quantity, price and total,
 * worker, grouping, labels, cooking state timestamps and the terminals that created and last
 * changed the line. Decimal amounts map to decimal(16, 5) columns, and Labels maps to a text[]
 * array column.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// The fields an order line shares with its removed copy.
    /// </summary>
    public abstract class OrderItemBase : BaseEntity, ITrackTerminal
    {
        public int OrderId { get; set; }
        public Order Order { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }

        /// <summary>
        /// decimal(16, 5) keeps five digits after the point and 16 in all, which leaves 11 digits
        /// before the point. For example, 12345678901.12345 is the largest shape that fits.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Count { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Total { get; set; }

        /// <summary>
        /// Optional link to a worker; null leaves the line with no worker.
        /// </summary>
        public int? WorkerId { get; set; }
        public Worker Worker { get; set; }
        public int GroupNumber { get; set; }
        public bool IsTakeAway { get; set; }
        public int GuestIdentity { get; set; }
        public string Comment { get; set; }

        [Column(TypeName = "text[]")]
        public string[] Labels { get; set; }

        public OrderItemState OrderItemState { get; set; }
        public DateTime? StartedCookingAt { get; set; }
        public DateTime? CompletedDateAt { get; set; }

        /// <summary>
        /// Every new instance starts with a fresh Guid, although the type still allows null.
        /// </summary>
        public Guid? SyncId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Both terminal links are optional. One records the creating terminal and the other the
        /// terminal that last updated the line.
        /// </summary>
        public int? CreatedTerminalId { get; set; }
        public Terminal CreatedTerminal { get; set; }
        public int? LastUpdatedTerminalId { get; set; }
        public Terminal LastUpdatedTerminal { get; set; }
    }
}
