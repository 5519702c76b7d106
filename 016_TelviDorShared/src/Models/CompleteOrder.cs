/*
 * Identifies an order to complete, with an optional closing worker id and a flag.
 */
namespace TelviDor.Shared.Models
{
    public class CompleteOrder {
        public int Id { get; set; }

        public int? WorkerCloseId { get; set; }
        public bool MustSuccessRegos { get; set; }
    }
}
