/*
 * Places a product category inside a product group with its own priority, titles in three
 * languages, an optional parent category and activity flags.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class ProductCategoryGroupItem : BaseEntity, INeedSync
    {
        /// <summary>
        /// New items start at -1 unless set, which sorts before zero and positive values in
        /// ascending order.
        /// </summary>
        public int Priority { get; set; } = -1;

        public string TitleRu { get; set; }
        public string TitleEn { get; set; }
        public string TitleUz { get; set; }

        public bool NeedSync { get; set; }

        public int CategoryId { get; set; }
        public ProductCategory Category { get; set; }
        public int? ParentCategoryId { get; set; }
        public ProductCategory ParentCategory { get; set; }

        public int ProductGroupId { get; set; }
        public ProductGroup ProductGroup { get; set; }

        public bool IsActive { get; set; }
        public bool ForceActive { get; set; }
    }
}
