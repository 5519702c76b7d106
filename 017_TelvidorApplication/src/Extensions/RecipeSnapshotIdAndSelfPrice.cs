/*
 * Pairs a recipe snapshot id with its self price.
 */
namespace Telvidor.Application.Extensions
{
    class RecipeSnapshotIdAndSelfPrice
    {
        public int Id { get; set; }
        public decimal SelfPrice { get; set; }
    }
}
