/*
 * Detail view of a semi-product creation container and its nested creations and items. Each
 * creation derives totals on read: TotalQuantity is Quantity times PortionYield, TotalSelfPrice is
 * SelfPrice times that, and WeightPerUnitType is Quantity times Weight. Items store their
 * TotalQuantity and derive only their cost.
 */
using TelviDor.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class SemiProductCreationContainerDetailDto
    {
        public int Id { get; set; }

        public SemiProductCreationStatus Status { get; set; }

        /// <summary>
        /// Not nullable, unlike CanceledAt and CanceledByWorkerId, so it holds the default DateTime
        /// value when unset.
        /// </summary>
        public DateTime AcceptedAt { get; set; }

        public DateTime? CanceledAt { get; set; }

        public int? CanceledByWorkerId { get; set; }
        
        public string CanceledWorkerName { get; set; }

        public string CreatedWorkerName { get; set; }

        public string AcceptedWorkerName { get; set; }

        public DateTime CreatedAt { get; set; }

        public int FromWarehouseId { get; set; }

        public int ToWarehouseId { get; set; }

        public string FromWarehouse { get; set; }

        public string ToWarehouse { get; set; }

        public ICollection<SemiProductCreationDetailDto> SemiProductCreations { get; set; }
    }

    public class SemiProductCreationDetailDto
    {
        public int Id { get; set; }

        public decimal Quantity { get; set; }

        public decimal PortionYield { get; set; }

        public decimal SelfPrice { get; set; }

        public string Ingredient { get; set; }

        public string UnitType { get; set; }

        public decimal Weight { get; set; }

        /// <summary>
        /// Quantity 2 with Weight 0.5 gives 1.0.
        /// </summary>
        public decimal WeightPerUnitType => Quantity * Weight;

        /// <summary>
        /// Uses the derived TotalQuantity: SelfPrice 10, Quantity 2, PortionYield 1.5 gives 3 and
        /// then 30.
        /// </summary>
        public decimal TotalSelfPrice => SelfPrice * TotalQuantity;

        public decimal TotalQuantity => Quantity * PortionYield;

        public int IngredientId { get; set; }

        public ICollection<SemiProductCreationItemDetailDto> SemiProductCreationItems { get; set; }

    }

    public class SemiProductCreationItemDetailDto
    {
        public int Id { get; set; }

        public decimal TotalQuantity { get; set; }

        public decimal RecipeQuantity { get; set; }

        public int IngredientId { get; set; }

        public string Ingredient { get; set; }

        public string UnitType { get; set; }

        public decimal SelfPrice { get; set; }

        /// <summary>
        /// Here TotalQuantity is a stored value, so SelfPrice 4 with TotalQuantity 2.5 gives 10.
        /// </summary>
        public decimal TotalSelfPrice => SelfPrice * TotalQuantity;
    }
}
