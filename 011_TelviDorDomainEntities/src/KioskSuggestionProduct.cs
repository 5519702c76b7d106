/*
 * Links one product to a list of suggested product ids, switched on or off by IsActive; the ids
 * are plain ints, not navigations.
 */
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class KioskSuggestionProduct : BaseEntity
    {
        public int ProductId { get; set; }

        public Product Product { get; set; }

        public bool IsActive { get; set; }

        public IEnumerable<int> SuggestionProductsIdList { get; set; }
    }
}
