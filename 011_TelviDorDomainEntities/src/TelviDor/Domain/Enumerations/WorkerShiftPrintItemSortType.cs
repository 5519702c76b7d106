namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Order of the sold items on a printed shift report.
    /// </summary>
    public enum WorkerShiftPrintItemSortType
    {
        None = 0,
        NameAsc = 1,
        NameDesc = 2,
        SumAsc = 3,
        SumDesc = 4,
        ByProductPrice = SumAsc,
        DescendingByProductPrice = SumDesc,
        DescendingByProductName = NameDesc,
    }
}
