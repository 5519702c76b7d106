/*
 * Closes IdAndAmount over decimal, so the pair can be named without a type argument.
 */
namespace Telvidor.Application.Contract.Models.Common
{
    public class IdAndAmountDecimal : IdAndAmount<decimal>
    {
        public IdAndAmountDecimal(int id, decimal amount) : base(id, amount)
        {
        }
    }
}
