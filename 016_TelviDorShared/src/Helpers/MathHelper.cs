/*
 * Rounds decimals with Math.Round's default to-even midpoint rule, so RoundToDecimals(2.345m, 2)
 * gives 2.34.
 */
namespace TelviDor.Shared.Helpers
{
    public static class MathHelper
    {
        public static decimal RoundToDecimals(decimal value, int decimals) => Math.Round(value, decimals);
    }
}
