using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Connection to the QR ordering service, pulled from the cloud. Token is sent as the bearer
    /// credential; keep it out of logs.
    /// </summary>
    public class QrchikSetting : BaseEntity
    {
        public bool IsActive { get; set; }
        public string OrgId { get; set; }
        public string HostUrl { get; set; }
        public string WebSocketUrl { get; set; }
        public string Token { get; set; }
        public int PrechequeTimeout { get; set; }
    }
}
