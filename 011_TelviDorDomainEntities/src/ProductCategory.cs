/*
 * Describes a product category with its title, priority, image, sale and deletion flags and
 * products-per-row count. The nullable ParentCategoryId and ParentCategory allow categories to
 * nest, and CategoryType sets the kind of category.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class ProductCategory : BaseEntity, IArticul, INeedSync, ISyncable
    {
        public string Title { get; set; }
        public int Priority{ get; set; }
        public string Image { get; set; }
        public int ArticulId { get; set; }
        public bool IsDeleted { get; set; }
        public bool InSale { get; set; }
        public int ProductsPerRow { get; set; }
        /// <summary>
        /// Each instance gets a new Guid on construction, so a category created in code has a
        /// SyncId before it is saved.
        /// </summary>
        public Guid? SyncId { get; set; } = Guid.NewGuid();
        public bool NeedSync { get; set; }
        public string ImageHash { get; set; }
        public int? ParentCategoryId { get; set; }
        public ProductCategory ParentCategory { get; set; }
        public CategoryType CategoryType{ get; set; }
        public virtual ICollection<Product> Products { get; set; }
        public virtual ICollection<ProductModifierGroup> UsedAsModifierGroupIn { get; set; }

        public ProductCategory Clone()
        {
           // MemberwiseClone makes a shallow copy: the copy keeps the same Id and SyncId and
           // shares the ParentCategory, Products and UsedAsModifierGroupIn references with the
           // original.
           return this.MemberwiseClone() as ProductCategory;
        }
    }
}
