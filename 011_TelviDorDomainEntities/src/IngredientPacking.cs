using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A package an ingredient is bought or moved in; Coefficient is how many base units one
    /// package holds.
    /// </summary>
    public class IngredientPacking : BaseEntity, INeedSync, IArticul
    {
        public string Title { get; set; }
        public string BarCode { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Coefficient { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Netto { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Brutto { get; set; }

        [Column(TypeName = "decimal(16, 5)")]
        public decimal Tare { get; set; }

        public int IngredientId { get; set; }
        public Ingredient Ingredient { get; set; }
        public int ArticulId { get; set; }
        public bool IsDeleted { get; set; }
        public bool NeedSync { get; set; }
    }
}
