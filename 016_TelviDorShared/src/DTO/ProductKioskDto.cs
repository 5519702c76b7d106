/*
 * Kiosk product with multilingual titles and descriptions, price, measure and modifier groups.
 */
using TelviDor.Shared.DTO.Modifier;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class ProductKioskDto
    {
        public int Id { get; set; }

        public string MenuItemId { get; set; }

        public string TitleRu { get; set; }

        public string TitleUz { get; set; }

        public string TitleEn { get; set; }

        public int Priority { get; set; }

        public decimal Price { get; set; }

        public string Image { get; set; }

        public string DescriptionRu { get; set; }

        public string DescriptionEn { get; set; }

        public string DescriptionUz { get; set; }

        public int ProductCategoryId { get; set; }

        /// <summary>
        /// Held as a plain int, not an enum; its meaning is set by the code that fills it.
        /// </summary>
        public int MeasureUnit { get; set; }

        public decimal Measure { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is null only if explicitly reassigned to null.
        /// </summary>
        public List<KioskModifierGroupDto> ModifierGroups { get; set; } = new List<KioskModifierGroupDto>();
    }
}
