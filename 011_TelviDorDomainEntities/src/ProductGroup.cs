/*
 * Names a group of products and categories, linked through ProductGroupItem and
 * ProductCategoryGroupItem rows, with active, usable-in-order and deleted flags, a Hash string and
 * a NeedSync flag.
 */
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class ProductGroup : BaseEntity, INeedSync, ISyncable
	{
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool CanBeUsedInOrder { get; set; }
        public bool IsDeleted { get; set; }
        public string Hash { get; set; }

        public virtual ICollection<ProductGroupItem> ProductGroupItems { get; set; }
        public virtual ICollection<ProductCategoryGroupItem> ProductCategoryGroupItems { get; set; }

        public bool NeedSync { get; set; }
    }
}
