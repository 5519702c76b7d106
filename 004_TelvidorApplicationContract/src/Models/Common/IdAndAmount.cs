/*
 * Pairs an integer id with an amount of any type T; the constructor sets both, and both stay
 * settable.
 */
namespace Telvidor.Application.Contract.Models.Common
{
    public class IdAndAmount<T>
    {
        public IdAndAmount(int id, T amount)
        {
            Id = id;
            Amount = amount;
        }

        public int Id { get; set; }
        public T Amount { get; set; }
    }
}
