/*
 * Cash amount and comment for a worker shift operation; the parameterless constructor leaves
 * AmountInCash at 0 and Comment null.
 */
namespace TelviDor.Shared.Request
{
    public class WorkerShiftRequest
    {
        public WorkerShiftRequest()
        {
        }

        public WorkerShiftRequest(decimal amountInCash, string comment)
        {
            AmountInCash = amountInCash;
            Comment = comment;
        }

        public decimal AmountInCash { get; set; }

        public string Comment { get; set; }
    }
}
