namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// What the shift report shows when the shift closes. Settings that did not print the closed
    /// shift were given 0, those that printed it 2.
    /// </summary>
    public enum ShiftClosedData
    {
        DontShow = 0,
        ShowAll = 2,
    }
}
