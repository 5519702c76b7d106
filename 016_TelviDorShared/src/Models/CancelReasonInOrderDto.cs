/*
 * Cancellation details: the reason's id and name, an optional comment and a write-off flag.
 */
namespace TelviDor.Shared.Models
{
    public class CancelReasonInOrderDto
    {
        public int Id { get; set; }
        public string? Comment { get; set; }
        public string ReasonName { get; set; }
        public bool WithWriteoff { get; set; }
    }
}
