namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Both flags false means the payment is neither paid nor cancelled yet.
    /// </summary>
    public class QuavonoStatus
    {
        public bool Canceled { get; set; }
        public bool Paid { get; set; }
    }
}
