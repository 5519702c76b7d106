/*
 * Kiosk menu payload pairing a hash string with product and category lists.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class KioskMenu
    {
        public KioskMenu()
        {

        }

        /// <summary>
        /// menuHash is stored as Hash; the lists are kept as the same references.
        /// </summary>
        public KioskMenu(string menuHash, List<ProductKioskDto> products, List<ProductCategoryKioskDto> categories)
        {
            Hash = menuHash;
            Products = products;
            Categories = categories;
        }

        public string Hash { get; set; }

        public List<ProductKioskDto> Products { get; set; }

        public List<ProductCategoryKioskDto> Categories { get; set; }
    }
}
