namespace TelviDor.Domain.Entities.Reports
{
    /// <summary>
    /// Whose waste the canceled-items report groups by.
    /// </summary>
    public enum WasteReportType
    {
        ByKitchen = 0,
        ByCashier = 1,
        ByFood = 2,
    }
}
