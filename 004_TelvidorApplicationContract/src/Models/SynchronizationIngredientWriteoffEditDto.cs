/*
 * Edit payload holding only the id, Count and Comment, a subset of
 * SynchronizationIngredientWriteoff.
 */
namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationIngredientWriteoffEditDto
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

        public string Comment
        {
            get;
            set;
        }
    }
}
