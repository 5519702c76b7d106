/*
 * Another hall variant that passes the title, id and percent unchanged to its base.
 */
namespace TelviDor.WPF.Models.ViewModels
{
    public class WorkerOpenedTables : HallViewModelBase
    {
        public WorkerOpenedTables(string title, int id, decimal percent) : base(title, id, percent)
        {
        }
    }
}
