/*
 * One line of a SynchronizationIncome: an ingredient with its count, price and an optional packing
 * id. The other numbers default to zero.
 */
namespace Telvidor.Application.Contract.Models
{
    public class IncomeItemRequest
    {
        public int Id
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
        public decimal Price
        {
            get;
            set;
        }

        public int? PackingId
        {
            get;
            set;
        }
    }
}
