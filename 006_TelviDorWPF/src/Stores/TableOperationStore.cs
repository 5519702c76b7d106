/*
 * Holds the last table and hall ids set by callers; both start at zero.
 */
namespace TelviDor.WPF.Stores
{
public class TableOperationStore
{
    public int LastTableId { get; set; }
    public int LastHallId { get; set; }
}
}
