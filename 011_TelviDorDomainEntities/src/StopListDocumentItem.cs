/*
 * One line of a StopListDocument: a product and a decimal(16, 5) quantity. StopListDocumentId is a
 * non-nullable int, so every item has to belong to a document.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class StopListDocumentItem : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Quantity { get; set; }
        public virtual Product Product { get; set; }
        public int ProductId { get; set; }
        public int StopListDocumentId { get; set; }
        public virtual StopListDocument StopListDocument { get; set; }
    }
}
