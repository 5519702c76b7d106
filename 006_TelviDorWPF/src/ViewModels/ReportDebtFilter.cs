/*
 * Extends the base report filter with a worker id, phone number and date-ignore flag.
 */
namespace TelviDor.WPF.ViewModels
{
    public class ReportDebtFilter : ReportFilterBase
    {
        public int WorkerCreatedId { get; set; }

        public string PhoneNumber { get; set; }

        public bool IgnoreDate { get; set; }
    }
}
