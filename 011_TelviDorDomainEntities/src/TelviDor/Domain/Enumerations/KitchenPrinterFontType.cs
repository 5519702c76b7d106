namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Font of a kitchen ticket part.
    /// </summary>
    public enum KitchenPrinterFontType
    {
        Regular = 0,
        Bold = 1,
    }
}
