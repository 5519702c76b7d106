namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Qrchik gateway settings kept in the cloud for this company.
    /// </summary>
    public class QrchikSettingSyncDto
    {
        public bool IsActive { get; set; }
        public string HostUrl { get; set; }
        public string ApiKey { get; set; }
        public string OrgId { get; set; }
        public int PrechequeTimeout { get; set; }
    }
}
