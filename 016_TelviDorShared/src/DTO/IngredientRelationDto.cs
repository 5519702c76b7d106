/*
 * One flag for each kind of record that refers to an ingredient.
 */
namespace TelviDor.Shared.DTO
{
    public class IngredientRelationDto
    {
        public bool HasIncomeItems { get; set; }
        public bool HasInventoryWriteoffItems { get; set; }
        public bool HasInventoryWriteoffItemHistories { get; set; }
        public bool HasWarehouses { get; set; }
        public bool HasRecipeItems { get; set; }
        public bool HasIngredientCreationItems { get; set; }
        public bool HasMovements { get; set; }

        /// <summary>
        /// True if any of the seven flags is set; false only when all of them are false.
        /// </summary>
        public bool AnyRelations => HasIncomeItems || HasInventoryWriteoffItems ||
            HasInventoryWriteoffItemHistories || HasWarehouses || HasRecipeItems ||
            HasIngredientCreationItems || HasMovements;
    }
}
