/*
 * Kiosk packaging settings: a minimum order amount, an optional bag product and a list of product
 * ids.
 */
using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class KioskProductPackageSetting : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal MinimumOrderAmount { get; set; }

        public Product ProductBag { get; set; }

        public int? ProductBagId { get; set; }

        /// <summary>
        /// Plain ids, not navigations, so nothing here checks that they point at existing products.
        /// </summary>
        public IEnumerable<int> AutoAddOneBagProductsIdList { get; set; }
    }
}
