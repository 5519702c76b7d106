/*
 * Places a product inside a product group with its own price, priority, three-language titles and
 * descriptions, activity flags and an optional category group item.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class ProductGroupItem : BaseEntity, INeedSync, IStoreRemove
    {
        /// <summary>
        /// A price per group entry, kept apart from the Product row; decimal(16, 5) keeps 5
        /// fractional digits.
        /// </summary>
        [Column(TypeName = "decimal(16, 5)")]
        public decimal Price { get; set; }
        /// <summary>
        /// New instances start at -1 unless set.
        /// </summary>
        public int Priority { get; set; } = -1;

        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
        public string DescriptionRu { get; set; }
        public string DescriptionUz { get; set; }
        public string DescriptionEn { get; set; }

        public int ProductGroupId { get; set; }
        public ProductGroup ProductGroup { get; set; }

        public int ProductId { get; set; }
        public Product Product { get; set; }

        public bool NeedSync { get; set; }
        public bool IsActive { get; set; }

        public bool ForceActive { get; set; }
        /// <summary>
        /// Only a stored flag; this type itself copies nothing from Product.
        /// </summary>
        public bool SynchronizeWithCurrentProduct { get; set; }

        /// <summary>
        /// Nullable, so a product can sit in a group with no category group item.
        /// </summary>
        public int? ProductCategoryGroupItemId { get; set; }

        public ProductCategoryGroupItem ProductCategoryGroupItem { get; set; }
    }
}
