/*
 * Adds nothing to the hall base and only forwards the title, id and percent.
 */
namespace TelviDor.WPF.Models.ViewModels
{
    public class AllOpenedTablesInHall : HallViewModelBase
    {
        public AllOpenedTablesInHall(string title, int id, decimal percent) : base(title, id, percent)
        {
        }
    }
}
