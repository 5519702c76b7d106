namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// How a Quavono payment for an order is made, stored as its number.
    /// </summary>
    public enum QuavonoOperationMethod
    {
    }
}
