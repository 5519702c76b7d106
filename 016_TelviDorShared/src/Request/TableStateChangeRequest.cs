/*
 * Sets a table's busy flag, with the table identified by its model id.
 */
namespace TelviDor.Shared.Request
{
    public class TableStateChangeRequest
    {
        public int TableModelId { get; set; }
        public bool IsBusy { get; set; }
    }
}
