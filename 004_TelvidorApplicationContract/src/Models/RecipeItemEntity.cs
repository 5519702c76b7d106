/*
 * Settable recipe line as a flat record. It holds the ingredient id and title, a unit label,
 * gross, net and yield quantities, and a flag for an ingredient that has its own recipe.
 */
namespace Telvidor.Application.Contract.Models
{
    public class RecipeItemEntity
    {
        public int Id
        {
            get;
            set;
        }

        public int IngredientId
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string UnitType
        {
            get;
            set;
        }

        public decimal Gross
        {
            get;
            set;
        }

        public decimal GrossUnitType
        {
            get;
            set;
        }

        public decimal Net
        {
            get;
            set;
        }

        public decimal Yield
        {
            get;
            set;
        }

        /// <summary>
        /// Only a flag; the nested recipe itself is not carried.
        /// </summary>
        public bool HasOwnRecipe
        {
            get;
            set;
        }
    }
}
