/*
 * Plain property bag holding a date-time filter, an integer order type, a shift number string and
 * two flags, with no logic of its own.
 */
using TelviDor.WPF.Models.Infrastructure;

namespace TelviDor.WPF.ViewModels
{
    public class ApplyFilterData
    {
        public DateTimeFilter DateTimeFilter { get; set; }
        public int OrderType { get; set; }
        public string ShiftNumber { get; set; }
        public bool IgnoreDate { get; set; }
        public bool GenerateNewPageId { get; set; }
    }
}
