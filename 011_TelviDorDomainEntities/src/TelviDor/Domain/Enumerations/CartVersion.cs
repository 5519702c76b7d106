namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Layout of the cart on the register; existing settings were given 0, the old cart.
    /// </summary>
    public enum CartVersion
    {
        OldCart = 0,
    }
}
