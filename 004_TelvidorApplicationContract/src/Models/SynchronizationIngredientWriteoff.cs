/*
 * Settable record of an ingredient write-off with count, comment, ingredient, worker and an
 * optional warehouse.
 */
namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationIngredientWriteoff
    {
        public int Id
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public decimal Count
        {
            get;
            set;
        }

        public int IngredientId
        {
            get;
            set;
        }

        public int WorkerId
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike WarehouseId in the income and inventory records.
        /// </summary>
        public int? WarehouseId
        {
            get;
            set;
        }
    }
}
