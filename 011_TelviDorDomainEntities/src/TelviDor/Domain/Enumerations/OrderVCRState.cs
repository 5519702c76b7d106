namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// State of an order sale on the fiscal register.
    /// </summary>
    public enum OrderVCRState
    {
        Sale = 0,
    }
}
