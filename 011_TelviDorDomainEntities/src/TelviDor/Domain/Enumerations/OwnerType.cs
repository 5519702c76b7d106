namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Who owns a product for fiscal purposes (sent to the register as its number).
    /// </summary>
    public enum OwnerType
    {
        Company = 0,
    }
}
