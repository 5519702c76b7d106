/*
 * Semi-product definition with a unit type and ingredient lines.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Its identity comes from BaseEntity rather than being declared here.
    /// </summary>
    public class SemiProductDto : BaseEntity
    {
        public string Title { get; set; }

        public UnitType UnitType { get; set; }

        public IEnumerable<SemiProductItemDto> Items { get; set; }
    }

    public class SemiProductItemDto
    {
        public int Id { get; set; }

        /// <summary>
        /// Lets a deleted line stay in Items instead of being removed.
        /// </summary>
        public bool IsDeleted { get; set; }

        public decimal Count { get; set; }

        public IngredientDto Ingredient { get; set; }

        public int SemiProductId { get; set; }
    }
}
