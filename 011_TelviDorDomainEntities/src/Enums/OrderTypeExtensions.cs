namespace TelviDor.Domain.Entities
{
    public static class OrderTypeExtensions
    {
        /// <summary>
        /// Clears the bits of flag, so TakeAway | TableOrder without TableOrder gives TakeAway.
        /// </summary>
        public static OrderType UnSetFlag(this OrderType orderType, OrderType flag) => orderType & ~flag;
    }
}
